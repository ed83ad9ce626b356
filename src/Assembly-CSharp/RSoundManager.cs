/*
 * Plays clips through pools of Unity AudioSources. RSoundManager keeps separate enable flags for
 * sound and music, plus the controllers registered under each. An AudioController owns a fixed set
 * of sources, each on its own child GameObject, and plays a clip on the first source free for it.
 * Music is switched off by muting, while the sound flag is only checked when a clip starts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ralderix {
	public class RSoundManager : MonoBehaviour {

		const int MAX_SFX_AT_ONCE = 4;

		bool mSoundEnable;
		bool mMusicEnable;
		List<AudioController> mSoundControllers;
		List<AudioController> mMusicControllers;

		public RSoundManager () {
		}

		/// <summary>
		/// Unlike music, sources already playing are not muted; the flag only gates later playAudio
		/// calls.
		/// </summary>
		public RSoundManager setSoundEnable(bool pEnable) {
			mSoundEnable = pEnable;
			return this;
		}

		public RSoundManager setMusicEnable(bool pEnable) {
			mMusicEnable = pEnable;
			if (mMusicControllers != null) {
				int total = mMusicControllers.Count;
				for (int i = 0; i < total; i ++) {
					mMusicControllers[i].mute(pEnable == false);
				}
			}

			return this;
		}

		public void addSoundController(AudioController pController) {
			if (mSoundControllers == null) {
				mSoundControllers = new List<AudioController>();
			}
			mSoundControllers.Add(pController);
		}

		public void addMusicController(AudioController pController) {
			if (mMusicControllers == null) {
				mMusicControllers = new List<AudioController>();
			}
			mMusicControllers.Add(pController);
		}

		public bool isSoundEnable() {
			return mSoundEnable;
		}

		public bool isMusicEnable() {
			return mMusicEnable;
		}

		protected void playAudio(AudioController pController, AudioClip pClip, bool pLoop) {
			if (pClip != null) {
				// A controller counts as music only if it is in the music list; any other
				// controller, even one never registered, follows the sound flag.
				bool isEnable = (mMusicControllers != null && mMusicControllers.Contains (pController)) ? mMusicEnable : mSoundEnable;
				if (isEnable) {
					pController.playAudio (pClip, pLoop);
				}
			}
		}
	}

	public class AudioController  {
	
		MyAudioSource[] mAudioPlayers;

		/// <summary>
		/// Sources are named pName_0, pName_1 and so on under pGo, so pMaxAudioAtOnce sets how many
		/// clips can sound at once.
		/// </summary>
		AudioController(string pName, GameObject pGo, int pMaxAudioAtOnce) {
			mAudioPlayers = new MyAudioSource[pMaxAudioAtOnce];
			for (int i = 0; i < pMaxAudioAtOnce; i++) {
				mAudioPlayers[i] = new MyAudioSource(pName+"_"+i, pGo.transform);
			}
		}

		public static AudioController createSoundController (RSoundManager pManager, string pName, GameObject pGo, int pMaxAudioAtOnce) {
			AudioController controller = new AudioController(pName, pGo, pMaxAudioAtOnce);
			pManager.addSoundController (controller);
			return controller;
		}

		public static AudioController createMusicController (RSoundManager pManager,
		                                                     string pName, GameObject pGo, int pMaxAudioAtOnce) {
			AudioController controller = new AudioController(pName, pGo, pMaxAudioAtOnce);
			pManager.addMusicController (controller);
			return controller;
		}

		/// <summary>
		/// Takes the first source that is idle, has no clip, or already holds this clip; when none
		/// qualifies, the clip is dropped silently.
		/// </summary>
		public void playAudio(AudioClip pClip, bool pLoop) {
			MyAudioSource audioSource = null;
			for (int i = 0; i < mAudioPlayers.Length; i ++) {
				MyAudioSource source = mAudioPlayers[i];
				if (source.canPlay(pClip)) {
					audioSource = mAudioPlayers[i];
					break;
				}
			}
			if (audioSource != null) {
				audioSource.playAudio (pClip, pLoop);
			}
		}

		public void setVolume (float pVolume) {
			for (int i = 0; i < mAudioPlayers.Length; i ++) {
				mAudioPlayers [i].setMasterVolume(pVolume);
			}
		}

		public void setEnable(bool pEnable) {
			for (int i = 0; i < mAudioPlayers.Length; i ++) {
				mAudioPlayers [i].setEnable (pEnable);
			}
		}

		public int getTotalSources() {
			return mAudioPlayers.Length;
		}

		/// <summary>
		/// No bounds check; an index outside the pool throws.
		/// </summary>
		public MyAudioSource getSourceByIndex(int pIndex) {
			return mAudioPlayers [pIndex];
		}

		public void mute(bool pMute) {
			for (int i = 0; i < mAudioPlayers.Length; i ++) {
				mAudioPlayers [i].mute(pMute);
			}
		}
	}

	public class MyAudioSource {
		AudioSource mSource;
		float mMasterVolume;
		float mVolume;

		public MyAudioSource (string pName, Transform pTransform) {
			GameObject go = new GameObject (pName);
			go.transform.SetParent (pTransform);
			mSource = go.AddComponent<AudioSource>();
			mSource.playOnAwake = false;
			mMasterVolume = 1.0f;
			mVolume = 1.0f;
		}

		/// <summary>
		/// Reapplies the current volume so the new master scales it at once.
		/// </summary>
		public void setMasterVolume(float pVolume) {
			mMasterVolume = pVolume;
			setVolume (mVolume);
		}

		public void setVolume(float pVolume) {
			mVolume = pVolume;
			// The source plays at the product of both; for example, master 0.5 and volume 0.8 give
			// 0.4.
			mSource.volume = mVolume * mMasterVolume;
		}

		public float getVolume() {
			return mVolume;
		}

		public void setEnable(bool pEnable) {
			mSource.enabled = pEnable;
		}

		public bool canPlay(AudioClip pClip) {
			bool isCanPlay = !mSource.isPlaying || mSource.clip == null || mSource.clip == pClip;
			return isCanPlay;
		}

		/// <summary>
		/// Stops whatever the source was playing first. Looping clips play as the source's clip;
		/// others use PlayOneShot, but the clip is still stored so canPlay can match it next time.
		/// </summary>
		public void playAudio (AudioClip pClip, bool pLoop) {
			mSource.Stop();
			setCurrentClip (pClip, pLoop);
			if (pLoop) {
				mSource.Play ();
			} else {
				mSource.PlayOneShot (pClip);
			}
		}

		public void mute(bool pMute) {
			mSource.mute = pMute;
		}

		public bool isPlaying() {
			return mSource.isPlaying;
		}

		public void setCurrentClip(AudioClip pClip, bool pLoop) {
			mSource.clip = pClip;
			mSource.loop = pLoop;
		}
	}
}
