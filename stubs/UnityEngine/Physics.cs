// Stand-in for the Unity engine: colliders and physics queries. There is no physics here and no trigger
// message is sent: a ray hits only the collider of the object the player's finger is on (Player.Touch and
// Drag name it, from the press until the finger lifts), whatever ray is cast; else nothing.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = Vector3.Normalize(direction); }
	}

	public struct RaycastHit
	{
		internal RaycastHit(Collider collider) { this.collider = collider; }
		public Collider collider { get; }
	}

	public static class Physics
	{
		/// <summary>The object under the finger, while it is down.</summary>
		internal static GameObject touched;

		static Collider Under(int layerMask)
		{
			Collider c = touched != null && touched.activeInHierarchy ? touched.GetComponent<Collider>() : null;
			return c != null && c.enabled && (layerMask & (1 << touched.layer)) != 0 ? c : null;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			Collider c = Under(~0);
			return c == null ? new RaycastHit[0] : new[] { new RaycastHit(c) };
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Under(layerMask) != null; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			Collider c = Under(layerMask);
			hitInfo = new RaycastHit(c);
			return c != null;
		}
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(layers, layerName); }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class MeshCollider : Collider { }
}
