/*
 * Keeps a character's hit points as NetBigInteger values and shows them on a sprite health bar.
 * setHp clamps HP, works out the percentage and the lost, out and blink flags, and redraws the
 * bar. Heals, resetData and refresh all go through setHp, while a lethal hit in subtractHp sets
 * the out-of-HP state itself. Blinking at low HP needs onManagedUpdate every frame, and init must
 * run before any heal.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class HealthController : MonoBehaviour
	{
		private const float BLINK_INTERVAL_SECONDS = 0.2f;
		private const float BLINK_THRESHOLD = 0.1f;

		public SpriteRenderer hpFrame;
		public SpriteRenderer hpProgress;
		
		private NetBigInteger mHp;
		private NetBigInteger mMaxHp;
		
		private bool mOutOfHp;
		private bool mBlink;
		private bool mLostHp;
		private float mHpPercentage;
		private float mBlinkSecondsElapsed;

		private GameCharacterController mCharacter;

		
		public NetBigInteger getHp()
		{
			return mHp;
		}

		private NetBigInteger getMaxHp()
		{
			return mMaxHp;
		}

		/// <summary>
		/// Values at or above max clamp to max. Otherwise the percentage uses whole-percent integer
		/// division, e.g. hp 37 of 120 gives 3700/120 = 30, so 0.30, and max(0, ...) keeps a
		/// negative HP from giving a negative scale.
		/// </summary>
		private void setHp(NetBigInteger pHp)
		{
			if (pHp.CompareTo(getMaxHp()) >= 0)
			{
				mHp = getMaxHp();
				mHpPercentage = 1;
				mLostHp = false;
			}
			else
			{
				mHp = pHp;
				mHpPercentage = MathUtils.max(0,
					getHp().Multiply(NetBigInteger.OneHundred).Divide(getMaxHp()).IntValue*1.0f/100);
				mLostHp = true;
			}

			if (hpProgress)
			{
				// Scaling shrinks the bar about its centre, so the centre is moved right by half
				// the lost width, e.g. 0.35 widths at 0.30. With a centred pivot this leaves the
				// right end where it was.
				hpProgress.transform.localScale = new Vector3(mHpPercentage, 1f, 1f);
				Vector3 pos = hpProgress.transform.localPosition;
				hpProgress.transform.localPosition = new Vector3((1 - mHpPercentage) * UIHelper.getSpriteSize(hpProgress.sprite).x * 0.5f, pos.y, pos.z);
			}

			// Blinking starts at or below max/10 with integer division, e.g. max 95 gives a
			// threshold of 9. The timer restarts only when the state flips, so repeated hits keep
			// the rhythm.
			bool blinkCondition = getHp().CompareTo(getMaxHp().Divide(NetBigInteger.Ten)) <= 0;
			if (mBlink != blinkCondition)
			{
				mBlink = blinkCondition;
				mBlinkSecondsElapsed = 0f;
			}

			mOutOfHp = (getHp().CompareTo(NetBigInteger.Zero) <= 0);

			if (mOutOfHp)
			{
				mBlink = false;
				setProgressVisible(false);
			}
			else
			{
				if (!mBlink)
				{
					setProgressVisible(true);
				}
			}
		}

		private void setProgressVisible(bool pVisible)
		{
			if (hpProgress)
			{
				hpProgress.gameObject.SetActive(pVisible);
			}
			if (hpFrame)
			{
				hpFrame.gameObject.SetActive(pVisible);
			}
		}

		public bool isOutOfHp()
		{
			return mOutOfHp;
		}

		public float getHpPercentage()
		{
			return mHpPercentage;
		}

		public bool isLostHp()
		{
			return mLostHp;
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			if (mBlink)
			{
				mBlinkSecondsElapsed += pSecondsElapsed;
				// Subtracting the interval instead of zeroing keeps leftover time, so toggles stay
				// 0.2 s apart even with uneven frame times.
				if (mBlinkSecondsElapsed >= BLINK_INTERVAL_SECONDS)
				{
					mBlinkSecondsElapsed -= BLINK_INTERVAL_SECONDS;

					bool visible = hpProgress ? !hpProgress.gameObject.activeSelf : false;
					setProgressVisible(visible);
				}
			}
		}

		/// <summary>
		/// Returns true only when a non-lethal hit takes at least 5% of max HP, checked as
		/// damage*100 &gt;= max*5 to avoid fractions; e.g. max 1000 and damage 50 gives 5000 &gt;=
		/// 5000. A hit equal to or above current HP returns false.
		/// </summary>
		public bool subtractHp(NetBigInteger pDamage)
		{
			if (getHp().CompareTo(pDamage) <= 0)
			{
				mOutOfHp = true;
				mBlink = false;
				mHpPercentage = 0;
				setProgressVisible(false);
			}
			else
			{
				setHp(getHp().Subtract(pDamage));
				if (pDamage.Multiply(NetBigInteger.OneHundred).CompareTo(getMaxHp().Multiply(NetBigInteger.create(5))) >= 0)
				{
					return true;
				}
			}

			return false;
		}

		public void addHpPercentage(NetBigInteger pPercentage)
		{
			NetBigInteger valueAdd = LogicGeneral.calcPercentage(getMaxHp(), pPercentage);
			addHpQuantity(valueAdd);
		}
		public void addHpQuantity(NetBigInteger pQuantity)
		{
			addHp(LogicGeneral.calcBonusValue(pQuantity, mCharacter.getData().getArtifactBonus(), mCharacter.getData().getItemBonus()
				, CurentType.HERO_HEALTH), true);
		}

		private void addHp(NetBigInteger pHp, bool pShowEffect = true)
		{
			setHp(getHp().Add(pHp));

			if (pShowEffect)
			{
				mCharacter.getGameManager().getPoolsManager().obtainHealText(
					LogicGeneral.formatUnit(pHp.ToString(),3)
					, transform.position + new Vector3(0, 3f, 0));
			}
		}

		/// <summary>
		/// Max is stored first so setHp clamps against it. pAddingHp is added to the current HP
		/// with no heal text; without it HP is filled to the new max.
		/// </summary>
		public void resetData(NetBigInteger pMaxHp, NetBigInteger pAddingHp = null)
		{
			mMaxHp = pMaxHp;
			if (pAddingHp != null)
			{
				addHp(pAddingHp, false);
			}
			else
			{
				setHp(pMaxHp);
			}
		}

		public void refresh()
		{
			setHp(mHp);
		}

		public HealthController init(GameCharacterController pCharacter)
		{
			mCharacter = pCharacter;
			return this;
		}

		public void updateHpProgressColor(GameCharacterType pCharType)
		{
			if (hpProgress)
			{
				hpProgress.color = (pCharType == GameCharacterType.ALLIES) ? Utils.hexToColor("00ff00") : Utils.hexToColor("ed4032");
			}
		}
	}
}
