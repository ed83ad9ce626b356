/*
 * Defines spells as cards whose damage scales a tap damage by a fixed multiplier and which cost
 * mana, plus the group that loads them. SpellData.create builds each spell, and SpellGroup fills
 * itself from the Spells data at construction. The group forwards artifact bonuses and wave-unlock
 * checks to every spell it holds.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class SpellData : CardData
    {
        private int mManaCost;
        private NetBigInteger mDamageMultiplier;
        public SpellData(int pId) : base(pId)
        {
        }
        /// <summary>
        /// Clamps a negative configured cost to zero, so -3 reads as 0.
        /// </summary>
        public int getManaCost()
        {
            int num = this.mManaCost;
            if (num < 0)
            {
                num = 0;
            }
            return num;
        }
        /// <summary>
        /// Needs init to have set the multiplier. A multiplier of 5 with a tap damage of 200 gives
        /// 1000.
        /// </summary>
        public NetBigInteger getDamage(NetBigInteger pTapDamage)
        {
            return this.mDamageMultiplier.Multiply(pTapDamage);
        }
        /// <summary>
        /// Returns this so that create can build and initialize in one expression.
        /// </summary>
        protected SpellData init(int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
        {
            base.init(pNameKey);
            this.mManaCost = pManaCost;
            this.mDamageMultiplier = NetBigInteger.create((long)pDamangeMultiplier);
            setWaveToUnlock(pWaveToUnlock);
            return this;
        }
        public static SpellData create(int pId, int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
        {
            return new SpellData(pId).init(pNameKey, pDamangeMultiplier, pManaCost, pWaveToUnlock);
        }
    }
    public class SpellGroup : DataGroup
    {
        public SpellGroup(int pId) : base(pId)
        {
            // SpellParser adds each parsed spell to this group as a child.
            SpellParser.parser("Data/Spells", this);
        }
        public void setArtifactBonus(BuffData pBonus)
        {
            for (int size = this.size(), i = 0; i < size; i++)
            {
                this.getDataByIndex<SpellData>(i).setArtifactBonus(pBonus);
            }
        }
        /// <summary>
        /// Passes the wave to every spell's checkToUnlock, in index order.
        /// </summary>
        public void checkToCardUnlock(long pWave)
        {
            for (int i = 0; i < size(); i++)
            {
                this.getDataByIndex<SpellData>(i).checkToUnlock(pWave);
            }
        }
    }
}
