namespace Calviren.Platform
{
    /// <summary>
    /// Activity text: a localization key, or text shown as it is.
    /// </summary>
    public readonly struct ActivityString
    {
        public ActivityStringType Type { get; }

        public string Content { get; }

        public ActivityString(ActivityStringType type, string content)
        {
            Type = type;
            Content = content;
        }
    }
}
