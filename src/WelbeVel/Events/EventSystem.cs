/*
 * Publish/subscribe hub shared through a lazily created singleton. AddListener wraps each typed
 * handler in an untyped delegate and adds it to one multicast delegate per event type. It also
 * remembers the wrapper so RemoveListener can take the same one out. Raise dispatches only by the
 * event's exact runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Events
{
    public class EventSystem
    {
        private static EventSystem instanceInternal = null;
        public static EventSystem Instance { get { if (instanceInternal == null) instanceInternal = new EventSystem(); return instanceInternal; } }

        private delegate void EventDelegate(BaseEvent e);
        public delegate void EventDelegate<T>(T e) where T : BaseEvent;

        /// <summary>
        /// One combined delegate per event type, so a single Invoke reaches every listener of that
        /// type.
        /// </summary>
        private Dictionary<Type, EventDelegate> delegates = new Dictionary<System.Type, EventDelegate>();
        /// <summary>
        /// Maps each caller's typed handler to its wrapper. Without it, RemoveListener could not
        /// find the lambda that was added.
        /// </summary>
        private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>(); 

        public void AddListener<T>(EventDelegate<T> del) where T : BaseEvent
        {
            // A handler that is already registered is ignored, so calling OnEnable twice does not
            // double-subscribe.
            if (delegateLookup.ContainsKey(del))
                return;
            EventDelegate internalDelegate = (e) => { del((T)e); } ;
            delegateLookup[del] = internalDelegate;
            EventDelegate existingDelegate;
            if (delegates.TryGetValue(typeof(T), out existingDelegate))
            {
                delegates[typeof(T)] = (EventDelegate)Delegate.Combine(existingDelegate, internalDelegate);
            }
            else
            {
                delegates[typeof(T)] = internalDelegate;
            }
        }

        public void RemoveListener<T>(EventDelegate<T> del) where T : BaseEvent
        {
            EventDelegate internalDel;
            if (delegateLookup.TryGetValue(del, out internalDel))
            {
                EventDelegate existingDelegate;
                if (delegates.TryGetValue(typeof(T), out existingDelegate))
                {
                    // Removing the last wrapper leaves null, and the type's entry is then dropped
                    // entirely.
                    existingDelegate -= internalDel;
                    if (existingDelegate == null)
                    {
                        delegates.Remove(typeof(T));
                    }
                    else
                    {
                        delegates[typeof(T)] = existingDelegate;
                    }
                }
                delegateLookup.Remove(del);
            }
        }

        public void Raise(BaseEvent e)
        {
            EventDelegate del;
            // The lookup uses the exact runtime type, so listeners on a base type such as
            // GameEvent never receive a PauseEvent. An event type with no listeners is silently
            // ignored.
            if (delegates.TryGetValue(e.GetType(), out del))
            {
                del.Invoke(e);
            }
        }

    }
}
