// Stand-in for UnityEngine.Scripting.PreserveAttribute: marks code that Unity's stripping keeps.
namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : System.Attribute
    {
    }
}
