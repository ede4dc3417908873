// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and physics queries, kept plain. A collider
// is a box around its transform; each frame (Physics.Step, called by EngineHost.Frame) the boxes of enabled
// colliders on active scene objects are compared and the trigger/collision messages are sent by Unity's rules.
// Physics.Raycast tests a ray against the same boxes. Nothing is moved or integrated here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The box in the collider's local space (a plain Collider is a unit box at its transform).</summary>
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		/// <summary>World-space axis-aligned box around the (rotated, scaled) local box.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = Vector3.Scale(LocalSize, t.lossyScale) * 0.5f;
				Quaternion r = t.rotation;
				Vector3 ax = r * new Vector3(s.x, 0f, 0f), ay = r * new Vector3(0f, s.y, 0f), az = r * new Vector3(0f, 0f, s.z);
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(t.TransformPoint(LocalCenter), ext * 2f);
			}
		}

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Vector3 LocalCenter { get { return m_Center; } }
		internal override Vector3 LocalSize { get { return m_Size; } }
	}

	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f, m_Drag;
		[SerializeField] bool m_IsKinematic, m_UseGravity = true, m_FreezeRotation;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool freezeRotation { get { return m_FreezeRotation; } set { m_FreezeRotation = value; } }
	}

	/// <summary>What a receiver of OnCollisionEnter learns about the other side.</summary>
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : (collider != null ? collider.transform : null); }
		}
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int bits) { return new LayerMask { value = bits }; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) p, (Collider, Collider) q)
			{
				return (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2))
					|| (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));
			}
			public int GetHashCode((Collider, Collider) p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
			}
		}

		// Overlapping pairs that qualified for messages last step; the value tells whether it is a trigger pair.
		static Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>(new PairComparer());

		/// <summary>Enabled colliders on active, live scene objects (prefabs are not in the scene).</summary>
		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in EngineHost.AllObjects())
				if (go != null && go.activeInHierarchy)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c != null && c.enabled)
							list.Add(c);
			return list;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		/// <summary>One physics step: sends Enter for pairs that began to overlap, Exit for trigger pairs that stopped.</summary>
		public static void Step()
		{
			List<Collider> cols = LiveColliders();
			Bounds[] boxes = new Bounds[cols.Count];
			for (int i = 0; i < cols.Count; i++)
				boxes[i] = cols[i].bounds;
			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
			List<(Collider, Collider, bool)> entered = new List<(Collider, Collider, bool)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra != null && ReferenceEquals(ra, rb)) || !Overlap(boxes[i], boxes[j]))
						continue;	// parts of one body do not touch each other
					bool trigger = a.isTrigger || b.isTrigger;
					bool qualifies = trigger ? (ra != null || rb != null)
						: ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic));
					if (!qualifies)
						continue;
					now[(a, b)] = trigger;
					bool was;
					if (!pairs.TryGetValue((a, b), out was) || was != trigger)
						entered.Add((a, b, trigger));
				}
			HashSet<Collider> live = new HashSet<Collider>(cols);
			List<(Collider, Collider)> left = new List<(Collider, Collider)>();
			foreach (KeyValuePair<(Collider, Collider), bool> p in pairs)
				if (p.Value && !now.ContainsKey(p.Key) && live.Contains(p.Key.Item1) && live.Contains(p.Key.Item2))
					left.Add(p.Key);	// a pair whose collider went away is dropped silently, as Unity does
			pairs = now;
			foreach ((Collider a, Collider b) in left)
			{
				Send(a, "OnTriggerExit", b);
				Send(b, "OnTriggerExit", a);
			}
			foreach ((Collider a, Collider b, bool trigger) in entered)
			{
				if (trigger)
				{
					Send(a, "OnTriggerEnter", b);
					Send(b, "OnTriggerEnter", a);
				}
				else
				{
					Send(a, "OnCollisionEnter", MakeCollision(a, b));
					Send(b, "OnCollisionEnter", MakeCollision(b, a));
				}
			}
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
			Vector3 v = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
			return new Collision { collider = other, rigidbody = theirs, relativeVelocity = v };
		}

		/// <summary>Sends to the collider's object and, when its Rigidbody sits on a parent, to that object too.</summary>
		static void Send(Collider self, string message, object arg)
		{
			if (self == null)
				return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject != null)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
			float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return false;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t;
				if (RayBox(origin, dir, c.bounds, out t) && t <= best)
				{
					best = t;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = t, point = origin + dir * t };
				}
			}
			return found;
		}

		/// <summary>Slab test; a ray that starts inside a box does not hit it (as in Unity).</summary>
		static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 min = b.min, max = b.max;
			for (int k = 0; k < 3; k++)
			{
				float ok = k == 0 ? o.x : k == 1 ? o.y : o.z, dk = k == 0 ? d.x : k == 1 ? d.y : d.z;
				float lo = k == 0 ? min.x : k == 1 ? min.y : min.z, hi = k == 0 ? max.x : k == 1 ? max.y : max.z;
				if (Math.Abs(dk) < 1e-8f)
				{
					if (ok < lo || ok > hi) { t = 0f; return false; }
					continue;
				}
				float t1 = (lo - ok) / dk, t2 = (hi - ok) / dk;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && near >= 0f;
		}
	}
}
