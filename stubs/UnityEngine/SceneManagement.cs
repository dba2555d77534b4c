// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene): headless, no renderer. Not Unity's code.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only a name, unlike Unity's Scene.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    // Loading happens at the start of the next Engine.Frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
    }
}
