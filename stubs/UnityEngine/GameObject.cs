// Stand-in for the Unity engine (UnityEngine): GameObject (components, active state, tags and layers,
// Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its components in a list whose first entry is the Transform, and leaves registration,
	/// messages and Awake/OnEnable bookkeeping to EngineHost. Find, tag searches and messages skip
	/// objects marked as prefab assets.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();	// [0] is the Transform
		internal bool m_Active = true;
		internal bool m_Prefab;		// an asset: no scene, no messages, not found
		internal bool m_Kept;		// on a root: DontDestroyOnLoad
		internal bool m_Deferred;	// made inside EngineHost.Build/Instantiate: messages wait for its end
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name ?? "";
			Transform t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			EngineHost.Register(this);
			foreach (Type c in components)
				if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Takes any int, while Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken and null becomes "Untagged", whereas Unity throws when the tag is
		/// not defined.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_Active; } }
		/// <summary>Active itself and all its parents; a prefab (asset) is never active in a hierarchy.</summary>
		public bool activeInHierarchy { get { return !m_Prefab && ActiveChain; } }
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_Parent)
					if (!t.m_GameObject.m_Active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			if (type == typeof(RectTransform)) return transform is RectTransform ? transform : ((Transform)m_Components[0]).ToRect();
			if (typeof(Transform).IsAssignableFrom(type)) { Debug.LogError("A GameObject has one Transform already."); return null; }
			Component c = (Component)Activator.CreateInstance(type, true);
			EngineHost.InitSerialized(c);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineHost.ComponentAdded(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(false, true, false).ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			List<T> found = Collect<T>(true, includeInactive, true);
			return found.Count > 0 ? found[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(true, includeInactive, false).ToArray(); }
		/// <summary>This object or the nearest parent with a T; only active objects are searched.</summary>
		public T GetComponentInParent<T>()
		{
			if (!ActiveChain) return default(T);
			for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_Parent)
			{
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		List<T> Collect<T>(bool children, bool includeInactive, bool firstOnly)
		{
			List<T> found = new List<T>();
			if (includeInactive || ActiveChain) Collect(this, children, includeInactive, firstOnly, found);
			return found;
		}
		static void Collect<T>(GameObject go, bool children, bool includeInactive, bool firstOnly, List<T> found)
		{
			foreach (Component c in go.m_Components)
			{
				if (c is T) found.Add((T)(object)c);
				if (firstOnly && found.Count > 0) return;
			}
			if (!children) return;
			foreach (Transform child in go.transform.m_Children)
			{
				if (includeInactive || child.m_GameObject.m_Active) Collect(child.m_GameObject, true, includeInactive, firstOnly, found);
				if (firstOnly && found.Count > 0) return;
			}
		}

		/// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName) { EngineHost.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { EngineHost.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineHost.Send(this, methodName, true, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, false, null, options); }

		/// <summary>An active scene object by name, or by path "a/b" ("/a/b": a is a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string[] path = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = path.Length - 1;
				for (; i >= 0 && !ReferenceEquals(t, null) && t.m_GameObject.m_Name == path[i]; i--) t = t.m_Parent;
				if (i < 0 && (!name.StartsWith("/") || ReferenceEquals(t, null))) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, whereas Unity throws.
			return EngineHost.AllObjects().FindAll(go => go.activeInHierarchy && go.m_Tag == tag).ToArray();
		}
	}
}
