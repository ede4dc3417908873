// Stand-in for the Unity engine (UnityEngine): Camera. It renders nothing; it holds its settings.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f, m_OrthographicSize = 5f, m_NearClipPlane = 0.3f, m_FarClipPlane = 1000f, m_Depth;
		[SerializeField] bool m_Orthographic;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }

		/// <summary>The first enabled camera tagged "MainCamera" among live, active scene objects.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}
	}
}
