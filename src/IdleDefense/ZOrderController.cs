/*
 * Keeps a character's draw order in step with its vertical position. updateZ derives an order from
 * the position plus an offset and, only when it changed or pForce is set, pushes it to the
 * character info and any skill aura, returning whether it did. init must run before updateZ, which
 * reads mCharacter.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class ZOrderController : MonoBehaviour
	{
		private GameCharacterController mCharacter;
		private int mCurrentZOder;
		private Vector3 mDeviation = Vector3.zero;

		public int getCurrentZOrder()
		{
			return mCurrentZOder;
		}

		public ZOrderController setDeviation(Vector3 pDeviation)
		{
			mDeviation = pDeviation;
			return this;
		}

		public void init(GameCharacterController pCharacter)
		{
			mCharacter = pCharacter;
		}

		public bool updateZ(bool pForce = false)
		{
			int num = calcZOrder(base.transform.position + mDeviation);
			if (mCurrentZOder != num || pForce)
			{
				mCurrentZOder = num;
				GameCharacterInfo gameCharacterInfo = mCharacter.getGameCharacterInfo();
				gameCharacterInfo.setZOrder(mCurrentZOder);
				SkillAura skillAura = gameCharacterInfo.skillAura;
				if ((bool)skillAura)
				{
					skillAura.sortZOrder(mCurrentZOder);
				}
				return true;
			}
			return false;
		}

		public static int calcZOrder(Vector3 pPosition)
		{
			// Lower positions get higher orders: y = 2.5 gives -2500, while y = -0.5 gives 500.
			return -MathUtils.floorToInt(pPosition.y * 1000f);
		}

		public static int calcZOrder(Transform pTransform)
		{
			return calcZOrder(pTransform.position);
		}
	}
}
