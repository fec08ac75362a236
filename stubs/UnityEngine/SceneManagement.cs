// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are the ones registered with
// Player.RegisterScene; a load happens at the end of the frame. (UnityEngine.UI: src/ only names it in a
// `using` line; the namespace needs a type to exist.)
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Player.LoadAsync(sceneName); }
	}
}

namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
