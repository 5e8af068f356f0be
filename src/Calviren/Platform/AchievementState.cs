namespace Calviren.Platform
{
    /// <summary>
    /// A cached achievement state to write. A part left null keeps what the cache holds, so a
    /// progress alone or a completion alone converts to one.
    /// </summary>
    public readonly struct AchievementState
    {
        public readonly int? Progress;
        public readonly bool? Completed;

        public AchievementState(int? progress, bool? completed)
        {
            Progress = progress;
            Completed = completed;
        }

        public static implicit operator AchievementState(int progress) => new AchievementState(progress, null);

        public static implicit operator AchievementState(bool completed) => new AchievementState(null, completed);
    }
}
