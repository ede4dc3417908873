// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world pose) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>World scale, as the product of the local scales (rotation ignored).</summary>
		public Vector3 lossyScale { get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return ReferenceEquals(m_Parent, null) ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = ReferenceEquals(m_Parent, null) ? p : m_Parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition), m_LocalScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		/// <summary>Setting the parent keeps the world pose (as SetParent(p, true)).</summary>
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent)) return;
			for (Transform t = p; !ReferenceEquals(t, null); t = t.m_Parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself."); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool kept = root.m_GameObject.m_Kept;	// a detached child stays in the scene of its old root
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (!ReferenceEquals(p, null)) p.m_Children.Add(this);
			else m_GameObject.m_Kept = kept;
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				m_LocalScale = ReferenceEquals(p, null) ? ws : Divide(ws, p.lossyScale);
			}
			EngineHost.RefreshTree(m_GameObject);
		}

		public Transform root { get { Transform t = this; while (!ReferenceEquals(t.m_Parent, null)) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException here,
		/// while Unity throws a UnityException ("Transform child out of bounds").
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>A child by name, or a descendant by path "a/b"; inactive ones too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (c.m_GameObject.m_Name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		/// <summary>Swaps this Transform for a RectTransform with the same pose and place in the hierarchy.</summary>
		internal RectTransform ToRect()
		{
			RectTransform r = new RectTransform { m_GameObject = m_GameObject, m_LocalPosition = m_LocalPosition, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale, m_Parent = m_Parent };
			if (!ReferenceEquals(m_Parent, null)) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = r;
			foreach (Transform c in m_Children) { c.m_Parent = r; r.m_Children.Add(c); }
			m_GameObject.m_Components[0] = r;
			m_Destroyed = true;
			return r;
		}
	}

	/// <summary>UI transform: its anchoredPosition is its local position (anchors and pivot at the centre).</summary>
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 anchoredPosition { get { return m_LocalPosition; } set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); } }
		public Vector3 anchoredPosition3D { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
	}
}
