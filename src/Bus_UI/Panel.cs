/*
 * Base screen panel: a type tag plus a container object whose active state is the panel's
 * visibility. Show and Hide return true only when they change that state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bus_UI
{
	public class Panel : MonoBehaviour 
	{
		[SerializeField]
		private TypeOfPanel myType;
		[SerializeField]
		private GameObject container;

		public TypeOfPanel MyType
		{
			get
			{
				return myType;
			}
		}

		public bool IsVisable()
		{
			return container.activeSelf;
		}

		public virtual bool Show()
		{
			if (!container.activeSelf)
			{
				container.SetActive(true);
				return true;
			}
			return false;
		}
		
		public virtual bool Hide()
		{
			if (container.activeSelf)
			{
				container.SetActive(false);
                return true;
			}
			return false;
		}
	}
}
