// Stand-in for UnityEngine.SceneManagement: not the package itself; only the members this project calls.
// Scenes are not files here: Engine.RegisterScene(name, build) says what a scene holds.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        // Destroys every object not kept by DontDestroyOnLoad, makes the scene active and builds it.
        // From game code this happens at the end of the current frame.
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
