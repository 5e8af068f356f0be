/*
 * Internal attributes that record nullability metadata: NullableAttribute stores an array of
 * flags, and NullableContextAttribute stores one default flag for a class, method or other
 * container.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(validOn: AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// The single-flag form wraps the byte in a one-element array, so both constructors expose
        /// NullableFlags in the same array shape.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            this.NullableFlags = flags;
        }
    }

    [AttributeUsage(validOn: AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
