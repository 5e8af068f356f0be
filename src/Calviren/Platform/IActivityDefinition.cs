namespace Calviren.Platform
{
    /// <summary>
    /// An activity (rich presence) as the game defines it, with localization keys for its title
    /// and its details.
    /// </summary>
    public interface IActivityDefinition
    {
        string Name { get; }

        string TitleKey { get; }

        /// <summary>
        /// Null when the activity has no details.
        /// </summary>
        string DetailsKey { get; }

        /// <inheritdoc cref="IAchievementDefinition.GetNativeData{T}"/>
        T GetNativeData<T>() where T : class;
    }
}
