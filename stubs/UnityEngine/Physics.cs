// Stand-in for the Unity engine: colliders, trigger contacts and physics queries. There is no physics
// otherwise: a ray hits only the collider of the object the player's finger is on (Player.Touch and Drag
// name it, from the press until the finger lifts), whatever ray is cast; else nothing.
using System.Collections.Generic;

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
		static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

		/// <summary>Trigger contacts, once a frame after the updates: two enabled box colliders on active
		/// objects whose boxes overlap (centre and size in world space, scaled, not turned) touch, and the
		/// scripts on each one's object get OnTriggerEnter with the other on the first frame, OnTriggerStay
		/// on the next ones and OnTriggerExit when they part.</summary>
		internal static void Contacts(List<GameObject> objects)
		{
			List<(BoxCollider box, bool listens)> found = new List<(BoxCollider, bool)>();
			foreach (GameObject g in objects)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is BoxCollider box && box.enabled && !box.destroyed) found.Add((box, Listens(g)));
			// A contact that no script on either side has a message for sends nothing: without one, and none
			// to end, there is nothing to find.
			if (contacts.Count == 0 && !found.Exists(f => f.listens)) return;
			HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
			List<(BoxCollider box, bool listens, Vector3 min, Vector3 max)> boxes = new List<(BoxCollider, bool, Vector3, Vector3)>();
			foreach ((BoxCollider box, bool listens) in found)
			{
				Transform t = box.gameObject.transform;
				Vector3 centre = t.TransformPoint(box.center), half = Vector3.Scale(t.LossyScale, box.size) * 0.5f;
				half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
				boxes.Add((box, listens, centre - half, centre + half));
			}
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
					if ((boxes[i].listens || boxes[j].listens) && boxes[i].min.x <= boxes[j].max.x && boxes[j].min.x <= boxes[i].max.x && boxes[i].min.y <= boxes[j].max.y && boxes[j].min.y <= boxes[i].max.y
						&& boxes[i].min.z <= boxes[j].max.z && boxes[j].min.z <= boxes[i].max.z)
						now.Add((boxes[i].box, boxes[j].box));
			foreach ((BoxCollider a, BoxCollider b) in now)
			{
				string message = contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
				Touch(a, b, message);
				Touch(b, a, message);
			}
			foreach ((BoxCollider a, BoxCollider b) in contacts)
				if (!now.Contains((a, b)) && a && b) { Touch(a, b, "OnTriggerExit"); Touch(b, a, "OnTriggerExit"); }
			contacts = now;
		}

		/// <summary>A script on the object has a trigger message (enabled or not, so that a contact is kept while it is off).</summary>
		static bool Listens(GameObject g)
		{
			foreach (Component c in g.components)
				if (c is MonoBehaviour mb && (Messages.Has(mb, "OnTriggerEnter") || Messages.Has(mb, "OnTriggerStay") || Messages.Has(mb, "OnTriggerExit")))
					return true;
			return false;
		}

		static void Touch(Collider self, Collider other, string message)
		{
			if (!self || !other || !self.gameObject.activeInHierarchy) return;
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Life(mb, message, other);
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
