/*
 * Applies a finished attack to its target and spawns the matching pooled hit effect.
 */
using UnityEngine;

namespace IdleDefense {
    public class BaseAttackController : AttackController {
        public Transform meleeHitFx;
        public Transform rangeHitFx;

        public override void releaseDamage( AttackInfo pInfo, AttackTactics pAttackTactics ) {
            // Without tactics nothing happens; otherwise the target's getHit receives the full
            // AttackInfo, then the melee or range effect is shown.
            if (pAttackTactics != null) {
                AttackData weapon = pAttackTactics.weapon;

                GameCharacterController target = pAttackTactics.target;

                target.getHit( pInfo );
                showHitFx(weapon.isMelee(), target);
            }
        }

        /// <summary>
        /// Skips when no effect is set for that kind; the pooled effect copies the configured scale
        /// and draws one z order above the target.
        /// </summary>
        void showHitFx( bool pMelee, GameCharacterController pTarget ) {
            Transform hit = pMelee ? meleeHitFx : rangeHitFx;
            if ( hit ) {
                OneTimeFxController hittingFx = this.getCharacter().getGameManager().getPoolsManager().obtainHitFx(hit.transform);
                hittingFx.transform.localScale = hit.transform.localScale;
                hittingFx.show( pTarget.transform.position, pTarget.getCurrentZOrder()+1 );
            }
        }
    }
}
