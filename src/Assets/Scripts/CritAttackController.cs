/*
 * Decides whether an attack crits from the character's crit chance plus a duration-effect bonus;
 * setCharacterData must run before onAttack.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense {
    public class CritAttackController : MonoBehaviour {
        CharacterData mCharacterData;
        
        public CritAttackController setCharacterData( CharacterData pCharacterData ) {
            mCharacterData = pCharacterData;
            return this;
        }

        public bool onAttack( GameCharacterController pCharacter ) {
            // The chance is the character's crit chance plus the value of effect 8; a total of
            // zero or less never crits, otherwise it is compared with MathUtils.random(0, 99).
            long critChance = mCharacterData.getCritChance() + pCharacter.getDurationEffectManager().getEffectValue(8);
            if (critChance > 0 &&
                MathUtils.random(0, 99) < critChance) {
                return true;
            }
            return false;
        }
    }
}
