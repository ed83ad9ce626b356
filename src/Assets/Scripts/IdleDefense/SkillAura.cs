/*
 * Shows a Spine aura around a character while a skill runs. appear picks a skin from the skill
 * group and loops the idle animation, and disappear hides it. A delay set by disappearDelay counts
 * down in onManagedUpdate.
 */
using Spine.Unity;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class SkillAura : MonoBehaviour
	{
		public SkeletonAnimation skeletonAnimation;
		public MeshRenderer auraLayer;
		public MeshRenderer botHalo;
		public MeshRenderer upHalo;

		public const string SKIN_ATK = "atk";
		public const string SKIN_DEF = "def";
		public const string SKIN_ULT = "ult";
		private const string ANIM_APPEAR = "appear";
		private const string ANIM_IDLE = "idle";
		private const string ANIM_DISAPPEAR = "disappear";
		private const string ANIM_PASSIVE = "passiveAuraActive";

		private static readonly string[] SKINS = new[] {SKIN_ATK, SKIN_DEF, SKIN_ULT};

		private bool mShowing;
		private float mDelaySecondsToHide;
	
		public void appear(SkillData pSkillData)
		{
			if (!mShowing)
			{
				UIHelper.setVisible(this, true);
				// The skill group indexes SKINS, so it must be 0, 1 or 2 for atk, def or ult.
				skeletonAnimation.Skeleton.SetSkin(SKINS[pSkillData.getSkillGroup()]);
				skeletonAnimation.AnimationState.SetAnimation(0, ANIM_IDLE, true);
				mShowing = true;
			}
		}

		public void disappear()
		{
			if (mShowing)
			{
				UIHelper.setVisible(this, false);
				mShowing = false;
			}
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			if (mShowing)
			{
				if (mDelaySecondsToHide > 0)
				{
					mDelaySecondsToHide -= pSecondsElapsed;
					if (mDelaySecondsToHide <= 0)
					{
						disappear();
					}
				}
			}
		}

		public void disappearDelay(float pSeconds)
		{
			mDelaySecondsToHide = pSeconds;
		}

		/// <summary>
		/// Plays the passive animation once without setting mShowing, so disappear and the hide
		/// delay leave it alone.
		/// </summary>
		public void onPassiveBuff(string pSkinName)
		{
			if (!mShowing)
			{
				UIHelper.setVisible(this, true);
				skeletonAnimation.Skeleton.SetSkin(pSkinName);
				skeletonAnimation.AnimationState.SetAnimation(0, ANIM_PASSIVE, false);
			}
		}

		public void sortZOrder(int pZOrder)
		{
			// Layers sit around the character's order: the aura two below, the bottom halo one
			// below and the top halo one above.
			auraLayer.sortingOrder = pZOrder-2;
			botHalo.sortingOrder = pZOrder - 1;
			upHalo.sortingOrder = pZOrder + 1;
		}
	}
}
