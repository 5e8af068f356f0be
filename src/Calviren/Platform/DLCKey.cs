namespace Calviren.Platform
{
    /// <summary>
    /// Names a DLC by its definition or by its platform's ID.
    /// </summary>
    public readonly struct DLCKey
    {
        public readonly IDLCDefinition Definition;
        public readonly NativeDLCID NativeID;

        public DLCKey(IDLCDefinition definition)
        {
            Definition = definition;
            NativeID = null;
        }

        public DLCKey(NativeDLCID nativeID)
        {
            Definition = null;
            NativeID = nativeID;
        }

        public static implicit operator DLCKey(NativeDLCID nativeID) => new DLCKey(nativeID);
    }
}
