/*
 * Builds CharacterData units from a JSON table and adds them to the given group. Each row becomes
 * one unit with optional melee and ranged attack data, unlock wave, base upgrade cost and sound
 * settings. pHero is applied to every unit from the file.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    [Serializable]
    class CharacterDataListHelper
    {
        public List<CharacterDataHelper> data;
    }

    /// <summary>
    /// Field names, including stxAtkMelee, must match the JSON keys for JsonUtility to fill them.
    /// </summary>
    [Serializable]
    class CharacterDataHelper
    {
        public int ID;
        public int Name;
        public int BaseHP;
        public int HpPerLevel;
        public float Speed;
        public int MeleeAtk;
        public int MeleeAtkPerLevel;
        public float MeleeRange;
        public float MeleeSight;
        public float MeleeDistance;
        public float MAtkSpd;
        public int RangedAtk;
        public int RangedAtkPerLevel;
        public float MinRange;
        public float MaxRange;
        public float RAtkSpeed;
        public int BaseBounty;
        public int BountyPerlevel;
        public int Slot;
        public float RespawnTime;
        public int CardType;
        public int WaveToUnlock;
        public int BaseCost;
        public int Size;
        public int Rarity;
        public int Type;
        public float BulletSpeed;
        public float BulletGravity;
        public float SkillBulletSpeed;
        public float SkillBulletGravity;
        public int DefaultState;
        public int Race;
        public int BaseCritChance;
        public string sfxSkill;
        public string sfxAtkRange;
        public string stxAtkMelee;
        public string sfxDie;
    }

    public class CharacterDataParser
    {
        public CharacterDataParser()
        {
        }

        public static void parser(string pFilePath, DataGroup pGroup, bool pHero)
        {
            string textContent = ParserUtils.getTextContent(pFilePath, true);
            var dataList = JsonUtility.FromJson<CharacterDataListHelper>(textContent);

            for (int i = 0; i < dataList.data.Count; i++)
            {
                var data = dataList.data[i];
                AttackData attackMelee = null;
                // A unit has melee attack data only when MeleeAtk is positive; otherwise
                // attackMelee stays null.
                if (data.MeleeAtk > 0)
                {
                    attackMelee = AttackData.createMelee(data.MeleeAtk, data.MeleeAtkPerLevel, data.MAtkSpd, data.MeleeRange, data.MeleeSight);
                }
                AttackData attackRange = null;
                // The same rule holds for ranged attacks: a RangedAtk of 0 or less leaves
                // attackRange null.
                if (data.RangedAtk > 0)
                {
                    attackRange = AttackData.createRange(data.RangedAtk, data.RangedAtkPerLevel, data.RAtkSpeed, data.MinRange, data.MaxRange);
                }
                var characterData = CharacterData.create(data.ID, data.Name, data.BaseHP, data.HpPerLevel, data.Speed,
                    data.MeleeDistance, data.Slot, data.RespawnTime, data.BaseBounty, data.BountyPerlevel, data.Rarity, data.Size,
                    attackMelee, attackRange, data.Type, data.BulletSpeed, data.BulletGravity, data.SkillBulletSpeed,
                    data.SkillBulletGravity, data.DefaultState, pHero, data.Race, data.BaseCritChance);
                characterData.setWaveToUnlock(data.WaveToUnlock).setUpgradeCost(data.BaseCost);
                characterData.setSoundConfig(data.sfxSkill, data.sfxAtkRange, data.stxAtkMelee, data.sfxDie);

                pGroup.addData(characterData);
            }

            // Empties the temporary row list once every unit has been added.
            dataList.data.Clear();
            dataList = null;
        }
    }
}
