// Stand-in for the Unity engine (UnityEngine): the player loop that Unity runs, driven by the host through
// EngineHost (frames, scenes registered as builders, prefabs, reset), plus the engine's inner work: messages by
// reflection, Awake/OnEnable/OnDisable bookkeeping, destruction and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> objects = new List<GameObject>();	// every GameObject not destroyed, in creation order
		static readonly SortedDictionary<int, Action> scenes = new SortedDictionary<int, Action>();
		static readonly List<GameObject> deferred = new List<GameObject>();
		static int deferDepth;
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		class Invocation { public MonoBehaviour target; public string method; public double due; }
		static readonly List<Invocation> invokes = new List<Invocation>();
		class Load { public int index; public bool additive; public AsyncOperation op; }
		static readonly List<Load> loads = new List<Load>();
		internal static double Clock;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		/// <summary>Every address passed to Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Exceptions thrown by messages, invokes and coroutines (logged, and the frame goes on, as in Unity).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// ---- host API ----

		/// <summary>Says what scene index holds: a builder run (deferred, as by Build) when the scene loads.</summary>
		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		/// <summary>Highest registered index + 1 (the count when indexes are 0..n-1).</summary>
		internal static int LevelCount { get { int n = 0; foreach (int i in scenes.Keys) n = i + 1; return n; } }

		/// <summary>Loads a scene at once, as Application.LoadLevel does at a frame end.</summary>
		public static void LoadScene(int index)
		{
			if (scenes.ContainsKey(index)) DoLoad(index, false);
			else Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
		}

		/// <summary>Runs build with messages held back; then Awake and OnEnable for what it made, in order.</summary>
		public static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { if (--deferDepth == 0) Flush(); }
		}

		/// <summary>Makes go's hierarchy an asset: it gets no messages, is not found, and only Reset destroys it.</summary>
		public static void MakePrefab(GameObject go)
		{
			foreach (GameObject g in Hierarchy(go)) g.m_Prefab = true;
		}

		/// <summary>Live scene GameObjects (not prefabs, not destroyed), active or not, in creation order.</summary>
		public static List<GameObject> AllObjects() { return objects.FindAll(g => !g.m_Prefab); }

		public static void Frames(int n, float dt = 1f / 60f) { for (int i = 0; i < n; i++) Frame(dt); }

		/// <summary>Runs frames until cond holds (checked before each frame); false if maxFrames passed without it.</summary>
		public static bool RunUntil(Func<bool> cond, int maxFrames, float dt = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				Frame(dt);
			}
			return cond();
		}

		/// <summary>One frame of Unity's loop; Time.deltaTime = dt (FixedUpdate runs once, with the same dt).</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			Time.deltaTime = dt;
			Clock += dt;
			Time.frameCount++;
			Input.NextFrame();
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_On && !b.m_Started && !b.m_Destroyed) { b.m_Started = true; Call(b, "Start", false, null); }
			Pass("FixedUpdate");
			Physics.Step();
			Pass("Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.due > Clock + 1e-6 || !invokes.Remove(inv) || !inv.target) continue;
				if (Method(inv.target.GetType(), inv.method, false) == null)
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				else Call(inv.target, inv.method, false, null);
			}
			Coroutines.Step();
			Pass("LateUpdate");
			Pass("OnGUI");
			for (int i = 0; i < destroyQueue.Count; i++)
				if (destroyQueue[i].Value <= Clock + 1e-6) { Object o = destroyQueue[i].Key; destroyQueue.RemoveAt(i--); DestroyNow(o, false); }
			foreach (Load l in loads.ToArray())
			{
				if (l.op != null && !l.op.allowSceneActivation) { l.op.progress = 0.9f; continue; }
				loads.Remove(l);
				DoLoad(l.index, l.additive);
				if (l.op != null) { l.op.progress = 1f; l.op.isDone = true; }
			}
		}

		/// <summary>Destroys everything (scene, kept objects, prefabs) with OnDisable/OnDestroy, clears scenes,
		/// the clock, timers, coroutines, loads, input and the URL log, and re-reads PlayerPrefs from their file.</summary>
		public static void Reset()
		{
			deferDepth = 0;
			deferred.Clear();
			for (int pass = 0; pass < 10 && objects.Count > 0; pass++)	// OnDisable/OnDestroy may make new objects
				foreach (GameObject go in objects.ToArray())
					if (!go.m_Destroyed && ReferenceEquals(go.transform.m_Parent, null)) DestroyNow(go, true);
			objects.Clear();
			deferred.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			loads.Clear();
			scenes.Clear();
			Coroutines.Clear();
			Clock = 0;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Application.loadedLevel = 0;
			Input.Clear();
			Screen.width = 1280;
			Screen.height = 720;
			OpenedUrls.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			PlayerPrefs.Reload();
		}

		// ---- scenes ----

		internal static bool QueueLoad(int index, bool additive, AsyncOperation op)
		{
			if (!scenes.ContainsKey(index))
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
				return false;
			}
			loads.Add(new Load { index = index, additive = additive, op = op });
			return true;
		}

		static void DoLoad(int index, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.m_Destroyed && !go.m_Prefab && ReferenceEquals(go.transform.m_Parent, null) && !go.m_Kept) DestroyNow(go, false);
				Application.loadedLevel = index;
			}
			Build(scenes[index]);
			if (additive) return;
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_Awoken && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) Call(b, "OnLevelWasLoaded", true, index);
		}

		// ---- objects and their messages ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (deferDepth > 0) { go.m_Deferred = true; deferred.Add(go); }
		}

		internal static void ComponentAdded(GameObject go)
		{
			if (deferDepth > 0 && !go.m_Deferred) { go.m_Deferred = true; deferred.Add(go); }
			RefreshObject(go);
		}

		static void Flush()
		{
			GameObject[] list = deferred.ToArray();
			deferred.Clear();
			foreach (GameObject go in list) go.m_Deferred = false;
			foreach (GameObject go in list) RefreshObject(go);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (GameObject g in Hierarchy(go)) RefreshObject(g);
		}

		/// <summary>Brings the messages of go's behaviours in line with its state: Awake once when first active
		/// in the hierarchy, OnEnable/OnDisable as active-and-enabled changes; deactivation stops coroutines.</summary>
		internal static void RefreshObject(GameObject go)
		{
			if (go.m_Deferred || go.m_Prefab || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (ReferenceEquals(b, null) || b.m_Destroyed || go.m_Destroyed) continue;
				bool active = go.activeInHierarchy;
				if (!active) Coroutines.Stop(b, null);
				if (active && !b.m_Awoken)
				{
					b.m_Awoken = true;
					Call(b, "Awake", false, null);
					if (b.m_Destroyed) continue;
					active = go.activeInHierarchy;
				}
				bool on = active && b.m_Enabled && b.m_Awoken;
				if (on == b.m_On) continue;
				b.m_On = on;
				Call(b, on ? "OnEnable" : "OnDisable", false, null);
			}
		}

		static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			Stack<Transform> todo = new Stack<Transform>();
			todo.Push(root.transform);
			while (todo.Count > 0)
			{
				Transform t = todo.Pop();
				list.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--) todo.Push(t.m_Children[i]);
			}
			return list;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.m_Prefab && !go.m_Deferred && !go.m_Destroyed)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static void Pass(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_On && b.m_Started && !b.m_Destroyed) Call(b, message, false, null);
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The most derived method of that name (private too) with no parameter or one; with an
		/// argument the one-parameter form is preferred, without it the parameterless one.</summary>
		static MethodInfo Method(Type type, string name, bool withArg)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, withArg), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name != name || n > 1 || m.IsGenericMethodDefinition) continue;
					if (found == null || (n == 1) == withArg) found = m;
				}
			methods[(type, name, withArg)] = found;
			return found;
		}

		/// <summary>Calls a message if the behaviour has it; a returned IEnumerator runs as a coroutine.</summary>
		static bool Call(MonoBehaviour b, string name, bool withArg, object arg)
		{
			MethodInfo m = Method(b.GetType(), name, withArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				IEnumerator routine = m.Invoke(b, args) as IEnumerator;
				if (routine != null && b.m_GameObject.activeInHierarchy) Coroutines.Start(b, routine, null);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			catch (ArgumentException e) { LogException(e); }
			return true;
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static void Send(GameObject go, string name, bool withArg, object arg, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed && !go.m_Prefab) received |= Call((MonoBehaviour)c, name, withArg, arg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour b, string method, float time) { invokes.Add(new Invocation { target = b, method = method, due = Clock + time }); }
		internal static void CancelInvoke(MonoBehaviour b, string method) { invokes.RemoveAll(i => ReferenceEquals(i.target, b) && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour b, string method) { return invokes.Exists(i => ReferenceEquals(i.target, b) && (method == null || i.method == method)); }

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float t)
		{
			if (!Object.IsNull(obj)) destroyQueue.Add(new KeyValuePair<Object, double>(obj, Clock + t));
		}

		/// <summary>Destroys now: a GameObject with its children (OnDisable, then OnDestroy for awoken behaviours),
		/// a Component from its object, anything else just marked. Assets only when force (Reset).</summary>
		internal static void DestroyNow(Object obj, bool force)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (!force && (go ?? (comp != null ? comp.m_GameObject : null))?.m_Prefab == true)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null && b.m_On) { b.m_On = false; Call(b, "OnDisable", false, null); }
				if (b != null && b.m_Awoken) Call(b, "OnDestroy", false, null);
				comp.m_GameObject.m_Components.Remove(comp);
				Forget(comp);
				return;
			}
			if (go == null) { obj.m_Destroyed = true; return; }
			List<GameObject> all = Hierarchy(go);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.m_On) { b.m_On = false; Call(b, "OnDisable", false, null); }
				}
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy", false, null);
				}
			if (go.m_Destroyed) return;
			Transform parent = go.transform.m_Parent;
			if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(go.transform);
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) Forget(c);
			}
			objects.RemoveAll(g => g.m_Destroyed);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			Coroutines.Stop(b, null);
			invokes.RemoveAll(i => ReferenceEquals(i.target, b));
		}

		// ---- Instantiate ----

		/// <summary>Copies a GameObject's hierarchy (or a component's object, returning the matching component),
		/// or a ScriptableObject, by Unity's serialization rules; the copy is live and named "...(Clone)".</summary>
		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Build(() =>
			{
				CloneTree(source, map).m_Name = source.m_Name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			});
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.m_Name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.m_Active = src.m_Active;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform st = src.transform, t = go.transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (st is RectTransform) ((RectTransform)t).m_SizeDelta = ((RectTransform)st).m_SizeDelta;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.m_Children)
			{
				Transform ct = CloneTree(child.m_GameObject, map).transform;
				ct.m_Parent = t;
				t.m_Children.Add(ct);
			}
			return go;
		}

		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object) };

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						yield return f;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		/// <summary>As Unity's serializer leaves them on a new component or ScriptableObject: serialized strings,
		/// arrays, lists and [Serializable] objects that are null become "", empty, or new instances.</summary>
		internal static void InitSerialized(object o, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t)) continue;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType || depth < 7) f.SetValue(o, New(t, depth));
			}
		}

		static object New(Type t, int depth)
		{
			object n;
			try { n = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
			if (!(n is IList)) InitSerialized(n, depth + 1);
			return n;
		}

		/// <summary>What Unity serializes: primitives, enums, strings, Object references, engine structs,
		/// [Serializable] classes and structs of the game, and one-level arrays and List&lt;T&gt; of these.</summary>
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return !t.GetGenericArguments()[0].IsArray && Serializable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			if (v is Array)
			{
				Array a = (Array)v, na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList)
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			if (depth > 10) return null;	// Unity stops nesting serialized classes too
			object n = New(t, 7);
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
