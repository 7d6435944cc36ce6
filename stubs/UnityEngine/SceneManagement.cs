// Stand-in for Unity's scene manager: LoadScene hands the path to Engine, which at the end of the
// frame destroys the scene's objects, raises sceneUnloaded and runs the builder registered for it.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        public static event UnityAction<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => active;

        internal static void Unloaded(string next)
        {
            var old = active;
            active = new Scene { name = next };
            sceneUnloaded?.Invoke(old);
        }

        internal static void Reset()
        {
            sceneUnloaded = null;
            active = default;
        }
    }
}
