/*
 * Keeps one multicast delegate per event type, keyed by the generic argument T at each call rather
 * than by the event object's runtime type.
 */
using System;
using System.Collections.Generic;

namespace ralderix {
	// Typed events: a listener of one event class hears only the events of that class.
	public class EventDispatcher {

		public delegate void EventDelegate<T> (T pEvent) where T : GameEvent;

		Dictionary<Type, Delegate> mListeners = new Dictionary<Type, Delegate> ();

		public void addListener<T> (EventDelegate<T> pListener) where T : GameEvent {
			Delegate listeners;
			mListeners.TryGetValue (typeof(T), out listeners);
			// For a new type TryGetValue leaves listeners null, and Delegate.Combine of null with
			// the listener yields just the listener.
			mListeners [typeof(T)] = Delegate.Combine (listeners, pListener);
		}

		public void removeListener<T> (EventDelegate<T> pListener) where T : GameEvent {
			Delegate listeners;
			if (mListeners.TryGetValue (typeof(T), out listeners)) {
				listeners = Delegate.Remove (listeners, pListener);
				// Removing the last listener gives null, and dropping the key then keeps raise
				// from casting and invoking a null delegate.
				if (listeners == null) {
					mListeners.Remove (typeof(T));
				} else {
					mListeners [typeof(T)] = listeners;
				}
			}
		}

		public void raise<T> (T pEvent) where T : GameEvent {
			Delegate listeners;
			if (mListeners.TryGetValue (typeof(T), out listeners)) {
				((EventDelegate<T>)listeners) (pEvent);
			}
		}

		public void clearAll () {
			mListeners.Clear ();
		}
	}

	public abstract class GameEvent {
	}
}
