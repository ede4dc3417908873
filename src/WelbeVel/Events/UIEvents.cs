using UnityEngine;
using WelbeVel.Events;

///
/// Events that are UI instance related. Usde to send messages between
/// instances that need an update.
///

namespace WelbeVel.Events
{
    public class UIEvent : BaseEvent {}

    public class UIActionEvent : UIEvent 
    {
        int id;
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
    }

    public class UIUpdateValueEvent : UIActionEvent { }
}

/// <summary>
/// Raises when you press the back button
/// </summary>
public class BackButtonEvent : BaseEvent { }
