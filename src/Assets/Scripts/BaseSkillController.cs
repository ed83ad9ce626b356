/*
 * Equips skill behaviors on a character from its HeroSkill data. Heroes get up to three behaviors
 * chosen by character id, one per slot 0 to 2, each paired with that slot's SkillData; enemies get
 * at most one behavior fed the active skill. Every behavior is equipped through the base
 * equipSkill, and subclasses can react afterwards through onSkillPostEquip.
 */
namespace IdleDefense {
    public class BaseSkillController : SkillController {
        public BaseSkillController() : base() {
        }
        
        /// <summary>
        /// Does nothing when the character has no skill data; otherwise isHero picks the ally or
        /// enemy table, and onSkillPostEquip runs after it.
        /// </summary>
        public override void refreshEquip( CharacterData pCharacterData ) {
            HeroSkill skillData = pCharacterData.getSkillData();
            if (skillData != null) {
                int charId = pCharacterData.getId();

                if (pCharacterData.isHero()) {
                    equipAlliesSkill(charId, skillData);
                } else {
                    equipEnemySkill(charId, skillData);
                }

                onSkillPostEquip();
            }
        }

        /// <summary>
        /// Maps hero ids 0 to 14 to three behaviors each; any other id equips nothing. A slot
        /// without SkillData is skipped by the overload below, so a hero can end up with fewer than
        /// three.
        /// </summary>
        void equipAlliesSkill(int pCharacterId, HeroSkill pSkillData) {
            switch (pCharacterId) {
                case 0:
                    equipSkill(new A0BuffAtkSpeedSkillBehavior(), pSkillData, 0);
                    equipSkill(new A0HeadShotSkillBehavior(), pSkillData, 1);
                    equipSkill(new A0BuffDmgSkillBehavior(), pSkillData, 2);
                    break;
                case 1:
                    equipSkill(new A1ComboAtkSkillBehavior(), pSkillData, 0);
                    equipSkill(new A1SummonRabbitSkillBehavior(), pSkillData, 1);
                    equipSkill(new A1MoreRabbitSkillBehavior(), pSkillData, 2);
                    break;
                case 2:
                    equipSkill(new A2TripleArrowSkillBehavior(), pSkillData, 0);
                    equipSkill(new A2DoubleShotSkillBehavior(), pSkillData, 1);
                    equipSkill(new A2BonusShotsSkillBehaviour(), pSkillData, 2);
                    break;
                case 3:
                    equipSkill(new A3PigTransformSkillBehavior(), pSkillData, 0);
                    // The same behavior class serves hero 3 and hero 11, configured through
                    // setRace with 2 and 3 respectively.
                    equipSkill(new A3MoreDmgRaceSkillBehavior().setRace(2), pSkillData, 1);
                    equipSkill(new A3SpeedUpAfterCastSkillBehavior(), pSkillData, 2);
                    break;
                case 4:
                    equipSkill(new A4HealingSkillBehavior(), pSkillData, 0);
                    equipSkill(new A4HeallingAoeSkillBehavior(), pSkillData, 1);
                    equipSkill(new A4HpRegenSkillBehavior(), pSkillData, 2);
                    break;
                case 5:
                    equipSkill(new A5HeallingSkillBehavior(), pSkillData, 0);
                    equipSkill(new A5EvasionSkillBehavior(), pSkillData, 1);
                    equipSkill(new A5ReturnDamageSkillBehavior(), pSkillData, 2);
                    break;
                case 6:
                    equipSkill(new A6SuperBulletSkillBehavior(), pSkillData, 0);
                    equipSkill(new A6BuffCritSkillBehavior(), pSkillData, 1);
                    equipSkill(new A6MoreDmgOnBossSkillBehavior(), pSkillData, 2);
                    break;
                case 7:
                    equipSkill(new A7BuffDmgSkillBehavior(), pSkillData, 0);
                    equipSkill(new A7BuffDmgLowHpSkillBehavior(), pSkillData, 1);
                    equipSkill(new A7BuffAtkLowHpSkillBehavior(), pSkillData, 2);
                    break;
                case 8:
                    equipSkill(new A8DmgSlowBehavior(), pSkillData, 0);
                    equipSkill(new A8BuffMaxHpSkillBehavior(), pSkillData, 1);
                    equipSkill(new A8BuffSkillPowerSkillBehavior(), pSkillData, 2);
                    break;
                case 9:
                    equipSkill(new A9FireBallSkillBehavior(), pSkillData, 0);
                    equipSkill(new A9FireBreathSkillController(), pSkillData, 1);
                    equipSkill(new A9BurningAttackSkillBehavior(), pSkillData, 2);
                    break;
                case 10:
                    equipSkill(new A10EvasionSkillBehavior(), pSkillData, 0);
                    equipSkill(new A10BoostEvationSkillBehavior(), pSkillData, 1);
                    equipSkill(new A10ChainAttackSkillBehavior(), pSkillData, 2);
                    break;
                case 11:
                    equipSkill(new A11PullGoldSkillBehavior(), pSkillData, 0);
                    equipSkill(new A3MoreDmgRaceSkillBehavior().setRace(3), pSkillData, 1);
                    equipSkill(new A11LuckyHookSkillBehavior(), pSkillData, 2);
                    break;
                case 12:
                    equipSkill(new A12PoisonSkillBehavior(), pSkillData, 0);
                    equipSkill(new A12PoisonAttackSkillBehavior(), pSkillData, 1);
                    equipSkill(new A12PoisonCloudSkillBehavior(), pSkillData, 2);
                    break;
                case 13:
                    equipSkill(new A13SpawnTinkerBellSkillBehavior(), pSkillData, 0);
                    equipSkill(new A13FairyRevengeSkillBehavior(), pSkillData, 1);
                    equipSkill(new A13FairyBlessingSkillBehavior(), pSkillData, 2);
                    break;
                case 14:
                    equipSkill(new A14HealingSkillBehavior(), pSkillData, 0);
                    equipSkill(new A14MultiBlockSkillController(), pSkillData, 1);
                    equipSkill(new A14CleaveSkillController(), pSkillData, 2);
                    break;
            }
        }

        /// <summary>
        /// Only enemy ids 0, 5, 10, 15 and 20 have a behavior; it receives the active skill instead
        /// of a slot entry, and other ids equip nothing.
        /// </summary>
        void equipEnemySkill(int pCharacterId, HeroSkill pSkillData) {
            SkillBehavior behavior = null;
            switch(pCharacterId) {
                case 0:
                    behavior = new E0DmgStunSkillBehavior();
                    break;
                case 5:
                    behavior = new E5BurningSkillBehavior();
                    break;
                case 10:
                    behavior = new E10OmnomSkillBehavior();
                    break;
                case 15:
                    behavior = new E15PoisonSkillBehavior();
                    break;
                case 20:
                    behavior = new E20MinionThrowSkillBehavior();
                    break;
            }

            if (behavior != null) {
                behavior.setSkillData( pSkillData.getActiveSkill() );
                equipSkill( behavior );
            }
        }

        /// <summary>
        /// Pairs the behavior with slot pSlotIndex and equips what setSkillData returns; a null
        /// behavior or missing slot data equips nothing.
        /// </summary>
        void equipSkill( SkillBehavior pSkillBehavior, HeroSkill pSkillData, int pSlotIndex) {
            if (pSkillBehavior != null) {
                SkillData data = pSkillData.getSkillByIndex(pSlotIndex);
                if (data != null) {
                    equipSkill(pSkillBehavior.setSkillData( data ));
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses, run once per refreshEquip after equipping whenever skill data
        /// exists.
        /// </summary>
        protected virtual void onSkillPostEquip()
        {
        }
    }
}
