// Stand-in for Unity (UnityEngine.SceneManagement), written for this project: scripts name the namespace in a
// `using` and call none of its members; scenes are not loaded here, the launcher creates the first objects.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
