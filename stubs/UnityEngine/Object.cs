// Stand-in for the Unity engine (UnityEngine): Object (names, Unity null for destroyed objects, Destroy,
// DontDestroyOnLoad, Instantiate, FindObjectOfType) and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = --nextId;
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name { get { return NameValue; } set { NameValue = value; } }
		internal virtual string NameValue { get { return m_Name; } set { m_Name = value ?? ""; } }

		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		// A destroyed Object compares equal to null and is false as a bool, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		/// <summary>Destroys at the end of the frame (or t seconds later, at a frame end).</summary>
		public static void Destroy(Object obj, float t = 0f) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj, false); }

		/// <summary>Keeps the root of the object's hierarchy through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (!IsNull(go) && !go.m_Prefab) go.transform.root.gameObject.m_Kept = true;
		}

		/// <summary>A live copy of a GameObject's hierarchy (or of a component's object, giving the matching
		/// component) or of a ScriptableObject, by Unity's serialization rules; named "...(Clone)".</summary>
		public static Object Instantiate(Object original) { return EngineHost.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original); }

		/// <summary>Live, active scene objects only (no prefabs, nothing destroyed).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	/// <summary>An asset-like data object; it lives in no scene and gets no messages here.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so;
			try { so = (ScriptableObject)Activator.CreateInstance(type, true); }
			catch (MissingMethodException)
			{
				// A type with no parameterless constructor is made without one; only Object's own runs.
				so = (ScriptableObject)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				typeof(Object).GetConstructor(Type.EmptyTypes).Invoke(so, null);
			}
			EngineHost.InitSerialized(so);
			return so;
		}
	}
}
