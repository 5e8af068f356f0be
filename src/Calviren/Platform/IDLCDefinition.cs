namespace Calviren.Platform
{
    /// <summary>
    /// A DLC as the game defines it. Each platform's data hangs on it as native data.
    /// </summary>
    public interface IDLCDefinition
    {
        /// <inheritdoc cref="IAchievementDefinition.GetNativeData{T}"/>
        T GetNativeData<T>() where T : class;
    }
}
