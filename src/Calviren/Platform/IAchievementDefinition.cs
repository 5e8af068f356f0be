namespace Calviren.Platform
{
    /// <summary>
    /// An achievement as the game defines it. Each platform's data hangs on it as native data.
    /// </summary>
    public interface IAchievementDefinition
    {
        string Name { get; }

        AchievementType Type { get; }

        /// <summary>
        /// The data of the platform that asks, or null when the definition has none.
        /// </summary>
        T GetNativeData<T>() where T : class;
    }
}
