namespace Calviren.Platform
{
    public struct VirtualKeyboardArgs
    {
        public VirtualKeyboardType Type;
        public bool Multiline;
        public string Title;

        /// <summary>
        /// 0 when there is no limit of the game's own.
        /// </summary>
        public int MaxLength;

        /// <summary>
        /// The text the keyboard starts with.
        /// </summary>
        public string Text;
    }
}
