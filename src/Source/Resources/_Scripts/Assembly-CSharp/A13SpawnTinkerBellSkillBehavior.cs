/*
 * On each CAST event, the skill either summons a Tinker Bell from the pool given in setUp or heals
 * one already summoned. It summons while fewer than MAX_TINKER are listed; otherwise it heals the
 * first listed one that has lost HP by a full 100 percent. A summon gets fixed stats from
 * CharacterData.create, level 1, a zero artifact bonus and HP of skill power percent of the
 * owner's biggest-attack damage, and is then appended to the list. The list is created in setUp,
 * so setUp must come before any cast. Nothing here removes entries; instead, the list is passed to
 * each A13TinkerBell.
 */
using ralderix;
using Spine;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class A13SpawnTinkerBellSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Cap on listed Tinker Bells; once reached, casts heal instead of summoning.
        /// </summary>
        private const int MAX_TINKER = 3;

        private List<A13TinkerBell> mTinkerBellList;
        private ralderix.Pool<GameCharacterController> mTinkerBellPool;

        public A13SpawnTinkerBellSkillBehavior setUp(ralderix.Pool<GameCharacterController> pTinkerBellPool)
        {
            // Replaces the list with a new empty one, so calling setUp again forgets Tinker Bells
            // listed earlier.
            this.mTinkerBellList = new List<A13TinkerBell>();
            this.mTinkerBellPool = pTinkerBellPool;
            return this;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = this.getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(AnimEventTag.CAST, pAnimationName, pEventName))
            {
                if (this.mTinkerBellList.Count < A13SpawnTinkerBellSkillBehavior.MAX_TINKER)
                {
                    // config
                    CharacterData data = CharacterData.create(
                           0  //int pMaxHp
                         , 0 //int pMaxMp
                         , 1 // int pAtk
                         , 1 // int pWeaponType
                         , 5f // float pAtkRange
                         , 0f //float pAtkSpeed
                         , 1// int pCritChance
                         , 0f //float pSpeed
                         , 0 //int pDef
                         , 0 //int pArmor
                         , 0 //int pBooks
                         , -1 //int pArtifact
                         , null //string pSkillTreeCfg
                         , null//string pSkillTreeEquipCfg
                         , 0 //int pBounty
                         , 0//float pPriestEffect
                         , 0 // float pPriestPower
                         , 0f //int pEvation
                         , 0f //float pResist 
                         , 1 // int pShield  
                         , true// bool pSyn 
                         , 0// int pIceArrow
                         , 0///int pHpRegen
                         );
                    data.setArtifactBonus(BuffData.ZERO);
                    data.setLevel(1);

                    AttackController atkCtr = character.getAttackController();
                    NetBigInteger dmg = atkCtr.calcReleaseDamage(atkCtr.getData().getBiggestAttackData(), false).damage;
                    // For example, owner damage of 400 at power 50 gives a summon with 200 HP.
                    var hp = LogicGeneral.calcPercentage(dmg, this.getSkillPower());
                    data.setHp(hp);

                    var monster = this.mTinkerBellPool.obtain() as A13TinkerBell;
                    // The summon receives the owner, the shared list and the skill's duration. It
                    // takes the owner's character type instead of the ALLIES type its pool was
                    // created with.
                    monster
                        .setUp(character, this.mTinkerBellList, this.getSkillData().getDuration())
                        .setCharacterType(character.getCharacterType())
                        .setData(data, true, true)
                        .startGame().setToIdle();
                    // Appended only after full setup, so Count equals the summons made since
                    // setUp.
                    this.mTinkerBellList.Add(monster);
                }
                else
                {
                    for (int i = 0; i < this.mTinkerBellList.Count; i++)
                    {
                        A13TinkerBell tinker = this.mTinkerBellList[i];
                        // Only the first Tinker Bell in list order with lost HP is healed per
                        // cast; if none has lost HP, the cast does nothing.
                        if (tinker.getHealthController().isLostHp())
                        {
                            // Adding 100 percent of HP is a full heal.
                            tinker.getHealthController().addHpPercentage(NetBigInteger.OneHundred);
                            break;
                        }
                    }
                }
            }
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = this.getCharacter().transform.position;
            return new Rect(position.x, position.y, 0f, 0f);
        }
    }
}
