/*
 * Plays the game's sound effects and background music through three audio controllers created on
 * one GameObject: UI effects, battle effects, and a two-source music controller holding the normal
 * and boss tracks. Game events call the public handlers, which map each event to a
 * SoundsCollection.KEY, or to a key name taken from character data, and play the matching clip.
 * newInstance has to run first, since it sets the static instance, loads the SoundsCollection
 * asset and builds the controllers. Boss music is swapped in and out by a half-second crossfade
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using ralderix;
using UnityEngine.Audio;

namespace IdleDefense
{
	public class SoundManager : RSoundManager
	{
		#region Members
		
		private const int MAX_SFX_AT_ONCE = 4; // only play at most 4 sfx at a time

		private static SoundManager mInstance;

		private SoundsCollection mSoundCollection;
		
		private AudioController mUISfxController;
		private AudioController mBattleSfxController;
		
		private AudioController mMusicController;

		private MyAudioSource mNormalBgMusicCtr;
		private MyAudioSource mBossBgMusicCtr;

		#endregion
		
		#region General

		/// <summary>
		/// Calling this again replaces the static instance with the new component.
		/// </summary>
		public static SoundManager newInstance(GameObject pGo) 
		{
			mInstance = pGo.AddComponent<SoundManager>();
			mInstance.addTo(pGo);

			return mInstance;
		}

		private void addTo(GameObject pGo)
		{
			mSoundCollection = Resources.Load<SoundsCollection>("Collections/SoundsCollection");
			
			mUISfxController = AudioController.createSoundController(this, "UI_SFX", pGo, MAX_SFX_AT_ONCE);
			mBattleSfxController = AudioController.createSoundController(this, "Battle_SFX", pGo, MAX_SFX_AT_ONCE);
			
			// Two sources are requested so that index 0 can hold the normal track and index 1 the
			// boss track.
			mMusicController = AudioController.createMusicController(this, "Music", pGo, 2);

			mNormalBgMusicCtr = mMusicController.getSourceByIndex(0);
			mBossBgMusicCtr = mMusicController.getSourceByIndex(1);
		}

		public static SoundManager getInstance() 
		{ 
			return mInstance; 
		}

		private AudioClip getAudioClip(SoundsCollection.KEY pSoundKey)
		{
			return mSoundCollection.getSound(pSoundKey);
		}

		#endregion
		
		#region Audio Listener
		
		private void playAudio(AudioController pController, SoundsCollection.KEY pKey, bool pLoop)
		{
			playAudio(pController, getAudioClip(pKey), pLoop);
		}

		/// <summary>
		/// Names from character data must spell a KEY member exactly, since this Enum.Parse
		/// overload is case-sensitive. The try also covers lookup and playback, so any exception, a
		/// bad name included, is swallowed and nothing plays.
		/// </summary>
		private void playAudio(AudioController pController, string pSoundKeyName, bool pLoop)
		{			
			try
			{
				var value = System.Enum.Parse(typeof(SoundsCollection.KEY), pSoundKeyName);
				if (value != null)
					playAudio(pController, (SoundsCollection.KEY)value, pLoop);
			}
			catch(System.Exception)
			{
			}
		}
		
		private void playBattleSFX(SoundsCollection.KEY key)
		{
			playAudio(mBattleSfxController, key, false);
		}

		private void playUISFX(SoundsCollection.KEY key)
		{
			playAudio(mUISfxController, key, false);
		}

		/// <summary>
		/// Before newInstance has run, getInstance is null and the call is ignored.
		/// </summary>
		public static void PlayUISFX(SoundsCollection.KEY key)
		{
			if(getInstance() != null)
			{
				getInstance().playUISFX(key);
			}
		}
		
		public static void PlayBattleSFX(SoundsCollection.KEY key)
		{
			if(getInstance() != null)
			{
				getInstance().playBattleSFX(key);
			}
		}
		
		/// <summary>
		/// UI effects play at full volume while battle effects drop to 0.35 and music to 0.5;
		/// FocusToBattleSFX turns battle effects and music back to full.
		/// </summary>
		public void FocusToUISFX()
		{
			mUISfxController.setVolume(1f);
			mBattleSfxController.setVolume(0.35f);
			mMusicController.setVolume(0.5f);
		}
		
		public void FocusToBattleSFX()
		{
			
			mUISfxController.setVolume(0.35f);
			mBattleSfxController.setVolume(1f);
			mMusicController.setVolume(1f);
		}
		
		public void onCharacterGetHit(GameCharacterController pCharacter)
		{
		}

		public void onCharacterDeath(GameCharacterController pCharacter)
		{
			// For towers the clip pair depends on the character type: an ENEMY tower plays
			// tree_turn_evil then lose, any other tower plays tree_turn_good then victory. Other
			// characters play their data's death key by name.
			if (pCharacter is TowerController)
			{
				// tower sound
				if (pCharacter.getCharacterType() == GameCharacterType.ENEMY)
				{
					playBattleSFX(SoundsCollection.KEY.tree_turn_evil);
					playBattleSFX(SoundsCollection.KEY.lose);
				}
				else
				{
					playBattleSFX(SoundsCollection.KEY.tree_turn_good);
					playBattleSFX(SoundsCollection.KEY.victory);
				}
			}
			else
			{
				playAudio(mBattleSfxController, pCharacter.getData().getSfxDie(), false);
			}
		}

		public void onCharacterSkillCast(GameCharacterController pCharacter, SkillData pSkillData)
		{
			// Only skills whose data reports an active type make a sound.
			if (pSkillData.isActiveType())
			{
				// play skill sound
				playAudio(mBattleSfxController, pCharacter.getData().getSfxSkill(), false);
			}
		}

		public void onCharacterAttack(GameCharacterController pCharacter, AttackData pWeapon)
		{
			playAudio(mBattleSfxController, pCharacter.getData().getSfxAttack(pWeapon.isRange()), false);
		}

		public void onGoldDrop()
		{
			playBattleSFX(SoundsCollection.KEY.gold_drop);
		}

		public void onStartNewWave()
		{
			// Passes false so the normal track starts or keeps playing at full volume without a
			// fade.
			onBossDisappear(false);
		}

		public void onBossApprear()
		{
			// With music disabled nothing starts and no fade runs.
			if (isMusicEnable())
			{
				mBossBgMusicCtr.playAudio(getAudioClip(SoundsCollection.KEY.boss_music), true);
				
				fadeBgMusic(true);
			}
		}

		public void onBossDisappear(bool pFade = true)
		{
			if (this.isMusicEnable())
			{
				// The normal track is started only when not already playing, so a new wave does
				// not restart it.
				if (!mNormalBgMusicCtr.isPlaying())
				{
					mNormalBgMusicCtr.playAudio(getAudioClip(SoundsCollection.KEY.background_music), true);
				}
				
				if (pFade)
				{
					fadeBgMusic(false);
				}
				else 
				{
					mNormalBgMusicCtr.mute(false);
					mNormalBgMusicCtr.setVolume(1f);

				}
			}
		}
		
		private void fadeBgMusic(bool pGainBoss)
		{
			// Stops a fade still running, along with any other coroutine on this component, so two
			// fades never set the volumes at once.
			StopAllCoroutines();
			
			// pGainBoss true gives normal 1 to 0 and boss 0 to 1; false gives normal 0 to 1 and
			// boss 1 to 0. The fade always starts from these fixed end points, not from the
			// current volumes.
			float normalStart = pGainBoss ? 1 : 0;
			float normalEnd = 1 - normalStart;
			
			float bossStart = 0 == normalStart ? 1 : 0;
			float bossEnd = 1 == bossStart ? 0 : 1;
			
			// Both tracks are unmuted first so the rising one is heard; the coroutine mutes
			// whichever reaches 0.
			mNormalBgMusicCtr.mute(false);
			mBossBgMusicCtr.mute(false);

			StartCoroutine(iEfadeBgMusic(normalStart, normalEnd, bossStart, bossEnd, 0.5f));		
		}
		
		private IEnumerator iEfadeBgMusic(float pStartNormalVolume, float pTargetNormalVolume, float pStartBossVolume, float pTargetBossVolume, float pDuration)
		{
			float secondElapsed = 0;
			
			while (true)
			{
				// Elapsed time advances before the wait, and the volumes are set after it. Example
				// with the 0.5 second duration: at 0.25 seconds p is 0.5, so a track going from 1
				// to 0 sits at 0.5.
				float dt = Time.deltaTime; 
				secondElapsed += dt;
				yield return new WaitForSeconds(dt);
				
				float p = secondElapsed/pDuration;
				// Clamping makes the last step land exactly on the target volumes before the loop
				// ends.
				if (p > 1)
					p = 1;
				
				float normalVolume = pStartNormalVolume + (pTargetNormalVolume - pStartNormalVolume)*p;
				float bossVolume = pStartBossVolume + (pTargetBossVolume - pStartBossVolume)*p;

				mNormalBgMusicCtr.setVolume(normalVolume);
				mBossBgMusicCtr.setVolume(bossVolume);
				
				mNormalBgMusicCtr.mute(normalVolume <= 0);
				mBossBgMusicCtr.mute(bossVolume <= 0);

				if (p >= 1)
					break;
			}
		}

		/// <summary>
		/// These reward and currency handlers go through the UI controller, while egg_explode goes
		/// through the battle controller.
		/// </summary>
		public void onItemReceived()
		{
			playUISFX(SoundsCollection.KEY.get_item);
		}

		public void onChickenEggExplode()
		{
			playBattleSFX(SoundsCollection.KEY.egg_explode);
		}

		public void onRewardClaimed()
		{
			playUISFX(SoundsCollection.KEY.get_reward);
		}

		public void onGoldReceived()
		{
			playUISFX(SoundsCollection.KEY.gold_gain);
		}

		public void onGemReceived()
		{
			playUISFX(SoundsCollection.KEY.gem_gain);
		}
		#endregion
					
	}
}
