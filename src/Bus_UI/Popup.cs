/*
 * Wraps the top-level container GameObject of one popup, tagged in the inspector with a
 * TypeOfPopup, and switches it on or off. Show and Hide return true only when they actually change
 * the container's state, and SwitchPopupScript uses that to decide whether a switch happened. With
 * a null container, all three methods return false.
 */
using UnityEngine;
namespace Bus_UI
{
    public class Popup : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Get the type of this popup
        /// </summary>
        /// <value>The type of popup.</value>
        public TypeOfPopup MyType
        {
            get
            {
                return this.myType;
            }
        }

        #endregion Properties

        #region Member Fields

        /// <summary>
        /// Set the corresponding panelType in the editor
        /// </summary>
        [SerializeField]
        private TypeOfPopup myType;

        /// <summary>
        /// The gameobject that acts as the panel, the top-level element.
        /// </summary>
        [SerializeField]
        protected GameObject container;

        #endregion

        #region Public Methods

        public bool IsVisable()
        {
            // This uses activeSelf, so a container that is switched on under an inactive parent
            // still counts as visible.
            if (this.container != null && this.container.activeSelf)
            {
                return true;
            }
            return false;
        }

        public bool Show()
        {
            if (this.container != null && !this.container.activeSelf)
            {
                this.container.SetActive(true);
                return true;
            }
            return false;
        }

        public bool Hide()
        {
            if (this.container != null && this.container.activeSelf)
            {
                this.container.SetActive(false);
                return true;
            }
            return false;
        }

        #endregion
    }
}
