/*
 * Collection of CharacterData units that applies an operation to every unit in index order. It
 * forwards artifact bonuses, prestige and attribute refreshes, counts unlocked units and assigns
 * default equipment and skill sets.
 */
using ralderix;

namespace IdleDefense
{
    public class UnitGroup : DataGroup
    {
        public UnitGroup(int pId) : base(pId)
        {
        }
        /// <summary>
        /// Every unit receives the same BuffData instance. Returns this for chaining.
        /// </summary>
        public UnitGroup setArtifactBonus(BuffData pBonus)
        {
            for (int size = this.size(), i = 0; i < size; i++)
            {
                this.getDataByIndex<CharacterData>(i).setArtifactBonus(pBonus);
            }
            return this;
        }
        public CharacterData getUnitById(int pId)
        {
            return base.getDataById<CharacterData>(pId);
        }
        public CharacterData getUnitByIndex(int pIndex)
        {
            return base.getDataByIndex<CharacterData>(pIndex);
        }
        public int getTotalUnit()
        {
            return base.size();
        }
        public int getUnlockedUnits()
        {
            int num = 0;
            for (int i = 0; i < base.size(); i++)
            {
                if (base.getDataByIndex<CharacterData>(i).isUnlocked())
                {
                    num++;
                }
            }
            return num;
        }
        public void prestige()
        {
            for (int size = this.size(), i = 0; i < size; i++)
            {
                this.getDataByIndex<CharacterData>(i).prestige();
            }
        }
        public void refreshAttributes()
        {
            for (int size = this.size(), i = 0; i < size; i++)
            {
                this.getDataByIndex<CharacterData>(i).refreshAttributes();
            }
        }
        /// <summary>
        /// Writes the ids of unlocked units into pEquipInfo from position 0 onward in group order.
        /// For example, with A locked and B and C unlocked, slot 0 gets B and slot 1 gets C. Every
        /// unit, locked or not, is given its skill set.
        /// </summary>
        public void defaultEquip(IntArrayString pEquipInfo, SkillGroup pSkillGroup)
        {
            int num = 0;
            for (int i = 0; i < this.getTotalUnit(); i++)
            {
                CharacterData unitByIndex = this.getUnitByIndex(i);
                if (pEquipInfo != null && unitByIndex.isUnlocked())
                {
                    pEquipInfo.setValueAt(num, unitByIndex.getId());
                    num++;
                }
                // Heroes take their set from the allied skills and other units from the enemy
                // skills, both looked up by the unit's skill id.
                unitByIndex.setSkillData((!unitByIndex.isHero()) ? pSkillGroup.getEnemySkillById(unitByIndex.getSkillId()) : pSkillGroup.getAlliesSkillById(unitByIndex.getSkillId()));
            }
        }
    }
}
