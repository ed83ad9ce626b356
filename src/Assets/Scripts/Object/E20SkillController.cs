/*
 * Sends the Inspector-assigned bullet prefab to the equipped minion-throw behaviour after the base
 * equip step, which also creates the bullet pool.
 */
using UnityEngine;

namespace IdleDefense
{
	public class E20SkillController: BaseSkillController
	{
		public E20Bullet bulletPrefab;
		public E20SkillController()
			:base()
		{
		}
		
		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			getSkill<E20MinionThrowSkillBehavior>().setInfo(bulletPrefab);
		}
	}
}
