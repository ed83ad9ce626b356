/*
 * Base for data with a persisted level and equipment slots, whose upgrade cost follows from the
 * level and from bonuses. The level is child id 0. Child group 1 holds the list of used slot ids
 * and one ItemData per slot. load recreates the slot items from the saved ids before loading them,
 * and postLoad reapplies the level. Any level or equipment change calls refreshAttributes, which
 * rebuilds the item bonus and recomputes the upgrade cost.
 */
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class UpgradableData : DataGroup
    {
        private const int ID_LEVEL = 0;
        private const int ID_EQUIP_GROUP = 1;
        private const int ID_EQUIP_SLOT_ID = 0;
        private const int ID_EQUIP_ITEMS_DATA = 1;
        private IntegerData mLevel;
        private NetBigInteger mUpgradeCost;
        private NetBigInteger mBaseUpgradeCost;
        /// <summary>
        /// Persisted ids of the slots that have ever been equipped. load uses it to know which
        /// ItemData children to create.
        /// </summary>
        private IntArrayString mEquippedSlotId;
        private DataGroup mEquippedItems;
        /// <summary>
        /// Starts as the shared BuffData.ZERO and is replaced by reference in setArtifactBonus,
        /// never changed in place here.
        /// </summary>
        private BuffData mArtifactBonus;
        /// <summary>
        /// Accumulator rebuilt from the equipped items on every updateAttributes call.
        /// </summary>
        private BuffData mItemBonus;
        public UpgradableData(int pId) : base(pId)
        {
            this.mLevel = addData(IntegerData.create(0, 1));
            DataGroup dataGroup = addData(DataGroup.create(1));
            this.mEquippedSlotId = dataGroup.addData(IntArrayString.create(0, -1));
            this.mEquippedItems = dataGroup.addData(DataGroup.create(1));
            this.mItemBonus = new BuffData(0);
            this.mArtifactBonus = BuffData.ZERO;
        }
        public int getLevel()
        {
            return this.mLevel.getValue();
        }
        /// <summary>
        /// Stores the level and immediately recomputes attributes, including the upgrade cost.
        /// </summary>
        public void setLevel(int pLevel)
        {
            this.mLevel.setValue(pLevel);
            refreshAttributes();
        }
        /// <summary>
        /// A base cost of 0 is ignored, which leaves the base null. In that case calcUpgradeCost
        /// returns zero.
        /// </summary>
        public UpgradableData setUpgradeCost(int pBaseCost)
        {
            if (pBaseCost != 0)
            {
                this.mBaseUpgradeCost = NetBigInteger.create((long)pBaseCost);
            }
            return this;
        }
        public NetBigInteger getUpgradeCost()
        {
            return this.mUpgradeCost;
        }
        public UpgradableData setArtifactBonus(BuffData pArtifactBonus)
        {
            this.mArtifactBonus = pArtifactBonus;
            return this;
        }
        public BuffData getArtifactBonus()
        {
            return this.mArtifactBonus;
        }
        public BuffData getItemBonus()
        {
            return this.mItemBonus;
        }
        /// <summary>
        /// Returns null both for an empty slot and for a slot whose item has no buff effect.
        /// </summary>
        public ItemData getEquippedItemAtSlot(int pSlotId)
        {
            ItemData dataById = this.mEquippedItems.getDataById<ItemData>(pSlotId);
            return (dataById != null && dataById.hasBuffEffect()) ? dataById : null;
        }
        /// <summary>
        /// The ItemData children must exist before mEquippedItems.load, or their saved values would
        /// have nowhere to load into.
        /// </summary>
        public override void load()
        {
            base.load();
            List<int> list = this.mEquippedSlotId.listValues();
            for (int i = 0; i < list.Count; i++)
            {
                this.mEquippedItems.addData(new ItemData(list[i]));
            }
            this.mEquippedItems.load();
        }
        public override void postLoad()
        {
            base.postLoad();
            // Reapplies the loaded level so that the bonuses and upgrade cost are computed from
            // it.
            setLevel(this.getLevel());
        }
        /// <summary>
        /// Resets the item bonus first so that bonuses from earlier calls do not add up. The cost
        /// is computed last because it depends on the rebuilt item bonus. pWave is not used in this
        /// base version.
        /// </summary>
        protected virtual void updateAttributes(int pLevel, int pWave)
        {
            this.mItemBonus.resetAllAtt();
            for (int i = 0; i < this.mEquippedItems.size(); i++)
            {
                ItemData dataByIndex = this.mEquippedItems.getDataByIndex<ItemData>(i);
                if (dataByIndex != null)
                {
                    dataByIndex.updateRealAtt(false);
                    dataByIndex.fillTo(this.mItemBonus);
                }
            }
            this.mUpgradeCost = calcUpgradeCost(pLevel);
        }
        /// <summary>
        /// Returns zero when no base cost is set. Otherwise it takes the level-based cost from
        /// LogicGeneral.calcCostToUpgrade and applies the artifact and item bonuses to it.
        /// </summary>
        public NetBigInteger calcUpgradeCost(int pLevel)
        {
            return (this.mBaseUpgradeCost != null) ? LogicGeneral.calcBonusValue(LogicGeneral.calcCostToUpgrade(pLevel, this.mBaseUpgradeCost, 182, 10, 2), getArtifactBonus(), getItemBonus(), new int[]
            {
                23
            }) : NetBigInteger.Zero;
        }
        /// <summary>
        /// Prestiges each equipped item and then sets the level back to 1, which also refreshes the
        /// attributes.
        /// </summary>
        public void prestige()
        {
            for (int i = 0; i < this.mEquippedItems.size(); i++)
            {
                this.mEquippedItems.getDataByIndex<ItemData>(i).prestige();
            }
            this.setLevel(1);
        }
        public void refreshAttributes()
        {
            // Reads the current wave from the GameData singleton, so that data must be available
            // before this runs.
            this.updateAttributes(this.getLevel(), GameData.getInstance().getGamePlayGroup().getCurrentWave());
        }
        /// <summary>
        /// Creates and registers the slot's ItemData on first use.
        /// </summary>
        private ItemData pickSlot(int pSlotId)
        {
            ItemData itemData = this.mEquippedItems.getDataById<ItemData>(pSlotId);
            if (itemData == null)
            {
                itemData = this.mEquippedItems.addData(new ItemData(pSlotId));
            }
            return itemData;
        }
        /// <summary>
        /// Clears the slot item's attributes before copying pData into it, so that attributes from
        /// the previous item do not remain.
        /// </summary>
        public virtual void equipItem(int pSlotId, ItemData pData)
        {
            ItemData itemData = this.pickSlot(pSlotId);
            itemData.resetAllAtt();
            itemData.replace(pData);
            this.onItemEquipped(pSlotId);
        }
        /// <summary>
        /// Adds the slot id once, without duplicates, so that load rebuilds this slot.
        /// </summary>
        private void onItemEquipped(int pSlotId)
        {
            if (!this.mEquippedSlotId.containValue(pSlotId))
            {
                this.mEquippedSlotId.addValue(pSlotId);
            }
            this.refreshAttributes();
        }
    }
}
