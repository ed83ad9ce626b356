/*
 * Passive skill that keeps a damage buff at the skill's power, with duration -1, on allies of the
 * owner. When the owner itself spawns, every member of its side is buffed at once. When another
 * character of the same character type spawns later, only that newcomer is buffed. When the owner
 * dies, the buff is removed from each current member of its side. A1Rabbit instances are never
 * buffed, and the cast handler does nothing.
 */
using Spine;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A0BuffDmgSkillBehavior : BaseSkillBehavior
    {
        protected override bool hasTarget()
        {
            return true;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        public override void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
            base.onAnCharacterSpawn(pEvent);

            GameCharacterController character = pEvent.character;
            // The owner's own spawn covers the whole side as it stands; characters that spawn
            // afterwards are handled one at a time by the branch below.
            if (character == this.getCharacter())
            {
                var armyList = this.getCharacter().getMySideArmy();
                for (int i = 0, length = armyList.Count; i < length; ++i)
                {
                    this.buffDmgForTarget(armyList[i]);
                }
            }
            else if (character.getCharacterType() == this.getCharacter().getCharacterType())
            {
                // A newcomer is buffed only if its character type equals the owner's, so spawns of
                // the other type are left alone.
                this.buffDmgForTarget(character);
            }
        }

        public override void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
            base.onAnCharacterDeath(pEvent);

            if (pEvent.character == this.getCharacter())
            {
                var armyList = this.getCharacter().getMySideArmy();
                for (int i = 0, length = armyList.Count; i < length; ++i)
                {
                    // Removal names this character as source, matching the source buffDmgForTarget
                    // used when adding the effect.
                    armyList[i].removeEffect(this.getCharacter(), EffectLogic.BUFF_DAMAGE);
                }
            }
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            return new Rect(position.x, position.y, 1000f, 1000f);
        }

        private void buffDmgForTarget(GameCharacterController pTarget)
        {
            if (!(pTarget is A1Rabbit))
            {
                // The duration passed is -1, and the only removal in this class is the one in
                // onAnCharacterDeath.
                pTarget.addEffect(this.getCharacter(), EffectLogic.BUFF_DAMAGE, -1, this.getSkillPower());
                pTarget.showPassiveBuffFx("atk");
            }
        }
    }
}
