// Stand-in for the Unity engine: declaration skeleton, to be filled (issue 3).
using System;
namespace UnityEngine
{
	public class Object { }
	public class Component : Object { public GameObject gameObject; public Transform transform; }
	public class Behaviour : Component { public bool enabled; }
	public class MonoBehaviour : Behaviour { }
	public class GameObject : Object { }
	public class Transform : Component { }
	public struct Vector2 { public float x, y; }
	public struct Vector3 { public float x, y, z; }
	public struct Quaternion { }
	public struct Color { }
	public struct Color32 { }
	public struct Rect { }
	public struct Ray { }
	public struct RaycastHit { }
	public struct Touch { }
	public class Collider : Component { }
	public class BoxCollider : Collider { }
	public class MeshCollider : Collider { }
	public class Renderer : Component { }
	public class MeshRenderer : Renderer { }
	public class Camera : Behaviour { }
	public class AudioSource : Behaviour { }
	public class AudioClip : Object { }
	public class TextAsset : Object { }
	public class AssetBundle : Object { }
	public class AsyncOperation { }
	public class Coroutine { }
	public class WWW : IDisposable { public void Dispose() { } }
	public class WWWForm { }
	public class AndroidJavaObject { }
	public class AndroidJavaClass : AndroidJavaObject { }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Networking { }
namespace UnityEngine.UI { }
namespace UnityEngine.SceneManagement { internal class PendingMarker { } }
namespace UnityEngine.Networking { internal class PendingMarker { } }
namespace UnityEngine.UI { internal class PendingMarker { } }
namespace UnityEngine { public static class Random { } public static class Debug { } }
