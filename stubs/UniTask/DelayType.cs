// Stand-in for UniTask's DelayType (Cysharp.Threading.Tasks).
namespace Cysharp.Threading.Tasks
{
    public enum DelayType
    {
        Realtime
    }
}
