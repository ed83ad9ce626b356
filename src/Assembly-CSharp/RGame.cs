/*
 * Lazily created singleton component that survives scene loads and owns the time manager, event
 * dispatcher and timer task manager. Unity callbacks feed them: Update advances timer tasks, focus
 * changes go to the time manager, and destruction clears all event listeners.
 */
using UnityEngine;
using System.Collections;

namespace ralderix {
	public class RGame: MonoBehaviour {
	
		static RGame mInstance;

		TimeManager mTimeManager;
		EventDispatcher mEventDispatcher;
		TimerTaskManager mTimerTaskManager;

		public RGame () {
		}

		/// <summary>
		/// getInstance returns null until this has run once; later calls return the same object.
		/// </summary>
		public static RGame newInstance() {
			if (mInstance == null) {
				mInstance = new GameObject ("RGame").AddComponent<RGame>();
				mInstance.init ();
				DontDestroyOnLoad (mInstance.gameObject);
			}
			return mInstance;
		}

		public static RGame getInstance() {
			return mInstance;
		}

		public TimeManager getTimeManager() {
			return mTimeManager;
		}

		public EventDispatcher getEventDispatcher() {
			return mEventDispatcher;
		}

		public TimerTaskManager getTimerTaskManager() {
			return mTimerTaskManager;
		}

		void OnDestroy() {
			mEventDispatcher.clearAll ();
		}

		void Update() {
			// Unscaled time keeps timer tasks advancing at real speed even when Time.timeScale is
			// changed.
			float deltaTime = Time.unscaledDeltaTime;
			mTimerTaskManager.update (deltaTime);
		}

		void OnApplicationFocus (bool focus) {
			mTimeManager.onApplicationFocus (focus);
		}

		void init () {
			Application.targetFrameRate = 60;
			mTimeManager = new TimeManager (this);
			mEventDispatcher = new EventDispatcher ();
			mTimerTaskManager = new TimerTaskManager (this);
		}

		public void startCoroutine (IEnumerator pIEnumerator) {
			StartCoroutine (pIEnumerator);
		}
	}
}
