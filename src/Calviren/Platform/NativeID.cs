using System.Text;

namespace Calviren.Platform
{
    /// <summary>
    /// Base of the platforms' own IDs. Records compare by value; subclasses print only their own
    /// members.
    /// </summary>
    public abstract record NativeID
    {
        /// <summary>
        /// False for a value that names nothing on the platform.
        /// </summary>
        public abstract bool Valid { get; }

        public abstract string StringValue { get; }

        protected virtual bool PrintMembers(StringBuilder builder) => false;
    }
}
