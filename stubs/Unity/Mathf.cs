// Stand-in for UnityEngine.Mathf.
namespace UnityEngine
{
    /// <summary>
    /// Only Min here; Unity's Mathf has far more.
    /// </summary>
    public static class Mathf
    {
        public static int Min(int a, int b) => System.Math.Min(a, b);
    }
}
