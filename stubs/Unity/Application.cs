// Stand-in for UnityEngine.Application: there is no player here to stop, so Quit only says so.
namespace UnityEngine
{
    public static class Application
    {
        public static void Quit()
        {
            Debug.Log("Application.Quit: no player to stop.");
        }
    }
}
