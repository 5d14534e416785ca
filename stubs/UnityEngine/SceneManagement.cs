// Stand-in for the Unity engine's UnityEngine.SceneManagement (imported by src, nothing used; a using needs a type in it).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
