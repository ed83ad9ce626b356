/*
 * Wraps a Spine SkeletonAnimation for one character. It resolves animation names through the
 * active AnimCfg, plays them on track 0, forwards Spine events to listeners and combines two time
 * scales. init must receive the skeleton first; most other methods do nothing while it is missing.
 * State changes registered through setCharacterStateController choose run, die or idle animations.
 * resetGame restores the scales, drops the per-play listener and clears any blink tint.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

namespace IdleDefense
{

	public class AnimationController : MonoBehaviour
	{
        private SkeletonAnimation mAnimation;
        private Spine.Bone mTriggerBone;
        private List<System.Action<string, string>> mEventHandleList;
        /// <summary>
        /// Listener from the latest playAnimation; while set, it receives events in place of
        /// mEventHandleList.
        /// </summary>
        private System.Action<string, string> mCurrentAnimationEventListener;
        private AnimCfg mAnimConfig;

        /// <summary>
        /// Start offset used once by the next run animation, then reset to 0.
        /// </summary>
        private float mAnimationStartSeconds;
        /// <summary>
        /// Spine's state time scale is mSetUpTimeScale * mSideTimeScale; playing at 1.5 with a side
        /// scale of 0.5 runs at 0.75.
        /// </summary>
        private float mSideTimeScale = 1;

        private float mSetUpTimeScale = 1;

        /// <summary>
        /// Set while the blink tween runs, so further blink calls are ignored until it completes.
        /// </summary>
        private bool mBlinked;


        private WaitForSeconds mBlinkDelay = new WaitForSeconds(0.1f);
		
		public AnimationController()
        {
        }


        public AnimationController setCharacterStateController(CharacterStateController pCharacterState)
        {
            pCharacterState.addStateChangeHandler(onCharacterStateChange);

            return this;
        }

        public float getAnimationSecondDuration(int pAnimationId)
        {
	        // Slots that are unused in the config resolve to null and give a duration of 0.
	        return getAnimationSecondDuration(getAnimConfig().get(pAnimationId));
        }
		
		public float getAnimationSecondDuration(string pAnimationName)
        {
	        if (mAnimation && pAnimationName != null)
            {
                Spine.Animation anim = getAnimation(pAnimationName);
                
                if(anim != null)
                {
                    return anim.duration;
                }
            }
			
			
			return 0;
        }

        public AnimationController setAnimCfg(AnimCfg pCfg)
        {
            mAnimConfig = pCfg;
            return this;
        }
		
		public AnimCfg getAnimConfig()
		{
			// Falls back to BASE_CONFIG when no config was set.
			return mAnimConfig != null ? mAnimConfig : AnimCfg.BASE_CONFIG;
		}

        public void setAnimationStartTime(float pSeconds)
        {
            mAnimationStartSeconds = pSeconds;
        }

        public AnimationController setSideTimeScale(float pValue)
        {
            // Only touches Spine when the value actually changes; the play scale is kept.
            if (mSideTimeScale != pValue)
            {
                mSideTimeScale = pValue;
                if(mAnimation)
                {
                    mAnimation.AnimationState.TimeScale = mSetUpTimeScale * mSideTimeScale;
                }
            }

            return this;
        }
		
		public string getCurrentAnimationName()
		{
			if(mAnimation)
			{
				return mAnimation.AnimationName;
			}
			return null;
		}

        public void enable(bool pValue)
        {
            mAnimation.enabled = pValue;
        }
		
		private Spine.Animation getAnimation(string pAnimationName)
		{
			// Searches the skeleton data by name and gives null when the animation is absent.
			return mAnimation.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(pAnimationName);
		}

        public SkeletonAnimation getAnimation()
        {
            return mAnimation;
        }

        private void onCharacterStateChange(int pState)
        {
            // State 1 plays a looping run from the stored offset, then clears it; 3 plays die
            // once, 2 plays idle once, 0 plays a looping idle; other states are ignored.
            if (pState == 1)
            {
                playAnimation(AnimCfg.ANIM_RUN, true, 1, AnimCfg.ANIM_NONE, mAnimationStartSeconds);
                mAnimationStartSeconds = 0;
            }
            else if (pState == 3)
            {
                playAnimation(AnimCfg.ANIM_DIE, false, 1, AnimCfg.ANIM_NONE);
            }
            else if (pState == 2)
            {
                playAnimation(AnimCfg.ANIM_IDLE, false, 1, AnimCfg.ANIM_NONE);
            }
            else if (pState == 0)
            {
                playAnimation(AnimCfg.ANIM_IDLE, true, 1, AnimCfg.ANIM_NONE);
            }
        }

        public void playAnimation(
			int pAnimationId, 
			bool pLoop, 
			float pTimeScale, 
			int pNextAnimationId, 
			float pStartTimeInSeconds = 0, 
			System.Action<string, string> pListener = null)
		{
            // Passing ANIM_NONE as the next id resolves to null, so nothing is queued.
            playAnimation(getAnimConfig().get(pAnimationId), pLoop, pTimeScale, getAnimConfig().get(pNextAnimationId), pStartTimeInSeconds, pListener);
		}
		
		public void playAnimation(
			string pAnimationName, 
			bool pLoop, 
			float pTimeScale, 
			string pNextAnimationName, 
			float pStartTimeInSeconds = 0, 
			System.Action<string, string> pListener = null)
        {
	        // The listener and play scale are stored even when there is no skeleton, and the
	        // listener is replaced even if the animation is not found.
	        mCurrentAnimationEventListener = pListener;
                
	        mSetUpTimeScale = pTimeScale;

	        if (this.mAnimation)
	        {
		        mAnimation.AnimationState.TimeScale = mSetUpTimeScale * mSideTimeScale;

		        if (pAnimationName != null)
		        {
			        Spine.Animation anim = getAnimation(pAnimationName);
			        if (anim != null)
			        {
				        TrackEntry trackEntry = mAnimation.AnimationState.SetAnimation(0, pAnimationName, pLoop);
				        // Starts the new entry at the given offset in seconds.
				        trackEntry.TrackTime = pStartTimeInSeconds;
			        }
		        }
		        
		        // A follow-up is only queued after a non-looping animation, and it then loops.
		        if (!pLoop && pNextAnimationName != null)
		        {
			        if (getAnimation(pNextAnimationName) != null)
			        {
				        addAnimation(pNextAnimationName, true);
			        }
		        }
	        }
        }

        public void addAnimation(string pAnimationName, bool pLoop)
        {
            if (this.mAnimation && pAnimationName != null)
            {
                // Queues the animation after the current track 0 entry with no extra delay.
                mAnimation.AnimationState.AddAnimation(0, pAnimationName, pLoop, 0f);
            }
        }

        public void clearAnimationState()
        {
            if(this.mAnimation)
            {
                mAnimation.AnimationState.ClearTracks();
            }
        }


        public float onGetHit()
        {
            // A result of 0 means the config or skeleton has no get-hit animation, so nothing
            // plays.
            float duration = getAnimationSecondDuration(AnimCfg.ANIM_GET_HIT);

            if (duration > 0)
            {
                playAnimation(AnimCfg.ANIM_GET_HIT, false, 1, AnimCfg.ANIM_NONE);
            }

            return duration;
        }

        public void blink()
        {
	        if (!mAnimation || !gameObject.activeSelf)
	        {
		        return;
	        }

	        if (mBlinked)
	        {
		        return;
	        }
	        
	        // The tween's value is unused; it serves only to tint the skeleton red for 0.15
	        // seconds and then back to white.
	        LTDescr desc = LeanTween.value(0, 1, 0.15f);
	        desc.setOnStart(() =>
	        {
		        mBlinked = true;
		        this.mAnimation.Skeleton.SetColor(Color.red);
		        
	        }).setOnComplete(() =>
	        {
		        mBlinked = false;
		        this.mAnimation.Skeleton.SetColor(Color.white);
	        });
        }

        public void resetGame()
        {
	        mSideTimeScale = 1;
                
	        mSetUpTimeScale = 1;

	        mCurrentAnimationEventListener = null;

	        if (mAnimation)
	        {
		        mAnimation.Skeleton.SetColor(Color.white);
	        }
        }

        public void addAnimationEvent(System.Action<string, string> pAnimationEventHandle)
        {
            if(mEventHandleList != null)
            {
                mEventHandleList.Add(pAnimationEventHandle);
			}
        }

        public void removeAnimationEvent(System.Action<string, string> pAnimationEventHandle)
        {
            if(mEventHandleList != null)
            {
                mEventHandleList.Remove(pAnimationEventHandle);
			}
        }
		
		public Vector3 getAttackTriggerPoint(GameCharacterController pOwer)
		{
			Vector3 bonePos;
			// Converts the trigger bone's skeleton-space position to world space; without a bone
			// it uses the owner's collision rect centre.
			if (mTriggerBone != null)
			{
				bonePos = mAnimation.transform.TransformPoint(new Vector3(mTriggerBone.WorldX, mTriggerBone.WorldY, 0));
			}
			else
			{
				bonePos = pOwer.getCollisionRect().center;
			}
			
			return bonePos;
		}
		
		public Vector3 getSkillFxPosition()
		{
			if(mAnimation)
			{
				// Looks for a bone named "fxpoint" and returns Vector3.zero when it or the
				// skeleton is missing.
				Bone bone = mAnimation.Skeleton.FindBone("fxpoint");
				
				if (bone != null)
				{
					return mAnimation.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
				}
			}
			
			return Vector3.zero;
		}
        
		
		public AnimationController init(SkeletonAnimation pAnimation)
        {
            mSideTimeScale = 1;
                
            mSetUpTimeScale = 1;
            
            this.mAnimation = pAnimation;

            if(this.mAnimation)
            {
                // The trigger bone is resolved here, so setAnimCfg must come before init for the
                // bone to match the config.
                string boneName = getAnimConfig().get(AnimCfg.TRIGGER_BONE);
				
                mTriggerBone = boneName == null ?
                    null :
                    mAnimation.Skeleton.FindBone(boneName);
				
				if(mEventHandleList == null)
				{
					mEventHandleList = new List<System.Action<string, string>>();
				}
				
				// Handlers are cleared on every init and the list is null before the first one, so
				// addAnimationEvent only takes effect after init.
				mEventHandleList.Clear();
				
				
				// Removing before adding keeps a single subscription when init runs again on the
				// same skeleton.
				mAnimation.AnimationState.Event -= onEventHandle;
                mAnimation.AnimationState.Event += onEventHandle;
            }
            
            return this;
		}

		private void onEventHandle(TrackEntry trackEntry, Spine.Event e)
		{
			if(mCurrentAnimationEventListener != null)
			{
				mCurrentAnimationEventListener(mAnimation.AnimationName, e.Data.name);
			}
			else if (mEventHandleList != null)
            {
                // Iterating backwards lets a handler remove itself during dispatch without
                // skipping the others.
                for (int i = mEventHandleList.Count - 1; i >= 0; i--)
                {
                    mEventHandleList[i](mAnimation.AnimationName, e.Data.name);
                }
            }
		}
		
		public void onManagedUpdate(float pSecondsElapsed)
		{
			if(mAnimation)
			{
				// Applies the global game speed to the component's own time scale each update,
				// separately from the AnimationState scale set by play and side scaling.
				mAnimation.timeScale = GameProperties.getInstance().getGameSpeed();
			}
		}
	}
}
