// Stand-in for UnityEngine.SceneManagement: scenes of the build, loaded one at a time; the start builds their objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public enum LocalPhysicsMode { None, Physics2D, Physics3D }

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle, string name, int buildIndex)
		{
			m_Handle = handle;
			this.name = name;
			this.buildIndex = buildIndex;
		}

		public string name { get; }

		public int buildIndex { get; }

		public int handle => m_Handle;

		public bool isLoaded => m_Handle != 0 && SceneManager.GetActiveScene().m_Handle == m_Handle;

		public bool IsValid() => m_Handle != 0;

		public GameObject[] GetRootGameObjects()
		{
			int h = m_Handle;
			return Engine.LiveObjects().Where(g => g.transform.parent == null && g.m_Scene == h).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;

		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;

		public override bool Equals(object other) => other is Scene s && s == this;

		public override int GetHashCode() => m_Handle;
	}

	public static class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => Engine.ActiveScene;

		public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);

		public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

		/// <summary>
		/// The mode is dropped and sceneLoaded always reports Single, whereas Unity's Additive mode
		/// keeps the scenes already open.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName);

		internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
	}
}
