// Stand-in for the Unity engine: Component (a part of a GameObject) and Behaviour (one that can be enabled).

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public Component() { owner = Player.adding; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
		internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		/// <summary>
		/// Only compares the strings; there is no check that the tag is defined, which Unity makes
		/// before it compares.
		/// </summary>
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledState = true;

		public bool enabled
		{
			get { return enabledState; }
			set
			{
				if (enabledState == value) return;
				enabledState = value;
				if (this is MonoBehaviour mb) Player.EnabledChanged(mb);
			}
		}
		/// <summary>
		/// Internal here, while Unity's Behaviour.isActiveAndEnabled is public, so code outside
		/// this assembly cannot read it.
		/// </summary>
		internal bool isActiveAndEnabled { get { return enabledState && owner != null && owner.activeInHierarchy; } }
	}
}
