// Stand-in for Unity's SceneManager: a scene is the builder that the host registered for its index.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Engine.builders.Count; } }
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene }; }

		/// <summary>The scene is replaced at the end of the frame.</summary>
		public static void LoadScene(int sceneBuildIndex) { Engine.pendingScene = sceneBuildIndex; }
	}
}
