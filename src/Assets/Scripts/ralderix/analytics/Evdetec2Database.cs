/*
 * Keeps one persistent component that connects to a Firebase realtime database and reads, writes
 * and deletes the current player's entries under data/users/<playerId>. Start waits three seconds
 * and checks Firebase dependencies. Only if they are available does it call Initialize, which sets
 * the database address, caches the player's reference and subscribes the change callbacks. Every
 * public read or write method first checks the shared mInitialized flag and returns silently
 * before initialization, so calls made during startup or after a failed dependency check are
 * dropped. The change callbacks only log database errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using UnityEngine;

namespace IdleDefense {
	public class RFirebaseDatabase : MonoBehaviour {

		public const string DATABASE_URL = "https://game-database.example/";

		static RFirebaseDatabase mInstance;

		DatabaseReference mUserData;
		bool mInitialized;

		public static RFirebaseDatabase instance { get { return mInstance; } }

		/// <summary>
		/// The first instance becomes the singleton and survives scene loads; any later duplicate
		/// destroys its own GameObject, so instance keeps pointing at the first one.
		/// </summary>
		void Awake()
		{
			if (mInstance == null) {
				mInstance = this;
				DontDestroyOnLoad(gameObject);
			} else if (mInstance != this) {
				Destroy(gameObject);
			}
		}

		// Use this for initialization
		IEnumerator Start () {
			yield return new WaitForSeconds(3);

			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
				if (task.Result == DependencyStatus.Available) {
					// The player id from GameData becomes the key under users, giving each player
					// a separate node.
					string userId = GameData.getInstance().getPlayerData().playerId.ToString();
					Initialize(userId);
				} else {
					Debug.LogError(
						"Could not resolve all Firebase dependencies: " + task.Result);
				}
			});

			FirebaseApp app = FirebaseApp.DefaultInstance;
		}

		void Initialize(string pUserId) {
			// Set this before calling into the realtime database.
			FirebaseApp app = FirebaseApp.DefaultInstance;
			// The constant address is applied first and then replaced whenever the app options
			// carry their own address, so DATABASE_URL only takes effect when the options have
			// none.
			FirebaseEditorExtensions.SetEditorDatabaseUrl(app, DATABASE_URL);
			if (app.Options.DatabaseUrl != null) FirebaseEditorExtensions.SetEditorDatabaseUrl(app, app.Options.DatabaseUrl);

			mUserData = FirebaseDatabase.DefaultInstance.GetReference("data").Child("users").Child(pUserId);

			mUserData.ChildAdded += onChildAdded;
			mUserData.ChildChanged += onChildChanged;
			mUserData.ChildMoved += onChildMoved;
			mUserData.ChildRemoved += onChildRemoved;
			mUserData.ValueChanged += onValueChanged;

			// Set only after mUserData and the subscriptions exist, so the public methods never
			// use a null reference.
			mInitialized = true;
		}

		#region Database Connection Callbacks
		void onValueChanged(object sender, ValueChangedEventArgs e) {
			if (e.DatabaseError != null) {
				Debug.LogError(e.DatabaseError.Message);
				return;
			}
		}

		private void onChildRemoved(object sender, ChildChangedEventArgs e) {
			if (e.DatabaseError != null) {
				Debug.LogError(e.DatabaseError.Message);
				return;
			}
		}

		private void onChildMoved(object sender, ChildChangedEventArgs e) {
			if (e.DatabaseError != null) {
				Debug.LogError(e.DatabaseError.Message);
				return;
			}
		}

		private void onChildChanged(object sender, ChildChangedEventArgs e) {
			if (e.DatabaseError != null) {
				Debug.LogError(e.DatabaseError.Message);
				return;
			}
		}

		private void onChildAdded(object sender, ChildChangedEventArgs e) {
			if (e.DatabaseError != null) {
				Debug.LogError(e.DatabaseError.Message);
				return;
			}
		}
		#endregion // Database Connection Callbacks

		/// <summary>
		/// Overwrites the whole gameData child with the given string; the write is not awaited and
		/// its result is not checked.
		/// </summary>
		public void writeGameData (string pGameData) {
			if (!mInitialized) {
				return;
			}

			// set game data to server
			mUserData.Child("gameData").SetValueAsync(pGameData);
		}

		public void writeDevideInfo () {
			if (!mInitialized) {
				return;
			}

			// Three separate asynchronous writes, each replacing its own child with no waiting or
			// error handling.
			mUserData.Child("platform").SetValueAsync(Application.platform.ToString());
			mUserData.Child("deviceId").SetValueAsync(SystemInfo.deviceUniqueIdentifier);
			mUserData.Child("model").SetValueAsync(SystemInfo.deviceModel);
		}

		/// <summary>
		/// pOnFinished receives the raw JSON of the gameData child only when the read succeeds; it
		/// is never called when uninitialized or when the task faults.
		/// </summary>
		public void getGameData(Action <string> pOnFinished) {
			if (!mInitialized) {
				return;
			}

			mUserData.Child("gameData").GetValueAsync().ContinueWith(task => {
				if (task.IsFaulted) {
					Debug.LogError("error!");
				} else if (task.IsCompleted) {
					if (pOnFinished != null) {
						pOnFinished(task.Result.GetRawJsonValue());
					} else {
						Debug.LogError("Call back should not be null");
					}
				}
			});
		}

		public void deleteGameData () {
			if (!mInitialized) {
				return;
			}

			mUserData.Child("gameData").RemoveValueAsync();
		}
	}
}
