// Stand-in for the Unity engine (UnityEngine.UI): Selectable and Button.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }

		/// <summary>Host: a click as the event system makes it: onClick runs only when the button is
		/// active, enabled and interactable.</summary>
		public void Click()
		{
			if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
		}
	}
}
