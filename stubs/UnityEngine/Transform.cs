// Stand-in for the Unity engine: Transform, the place of a GameObject in the hierarchy and in space
// (local position, rotation and scale under its parent; world values computed through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		internal Quaternion Rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.Rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.Rotation) * value; }
		}
		internal Vector3 LossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.LossyScale, localScale); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
				p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
			return p;
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			return Unscale(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		public Vector3 TransformDirection(Vector3 direction) { return Rotation * direction; }
		static Vector3 Unscale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) return;
			for (Transform t = newParent; t != null; t = t.parentTransform) if (t == this) return;
			Vector3 worldPosition = position, scale = LossyScale;
			Quaternion worldRotation = Rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				Player.SetKeep(gameObject, newParent.gameObject.keep);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				Rotation = worldRotation;
				localScale = newParent == null ? scale : Unscale(scale, newParent.LossyScale);
			}
			if (wasActive != gameObject.activeInHierarchy) Player.ActiveChanged(gameObject, !wasActive);
		}

		public void SetSiblingIndex(int index)
		{
			// Here a root keeps its place, while in Unity SetSiblingIndex on a root reorders it
			// among the scene's root objects.
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		/// <summary>The child at that path ("a/b"), inactive ones too. A placeholder grows the child it lacks.</summary>
		public Transform Find(string path)
		{
			Transform found = FindExisting(path);
			// Unity's Find never creates children and gives null for a missing path. This stub
			// also gives null, except under a placeholder.
			if (found != null || !gameObject.isPlaceholder) return found;
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.FindExisting(part);
				if (next == null)
				{
					GameObject child = new GameObject(part, gameObject.isAsset) { isPlaceholder = true };
					child.transform.SetParent(t, false);
					next = child.transform;
				}
				t = next;
			}
			return t;
		}
		internal Transform FindExisting(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
