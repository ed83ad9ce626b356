using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Stores attribute values keyed by id as two persisted arrays kept index-aligned, with ids in
    /// one and long values at the same position in the other. setAttribute appends an unseen id
    /// before writing its value, and getAttribute sums the values of whatever ids are passed. The
    /// add and copy methods merge another BuffData by accumulating or overwriting per id. ZERO is
    /// one shared static instance.
    /// </summary>
    public class BuffData : DataGroup
    {
        private const int ID_ATT_ID = 0;
        private const int ID_ATT_VALUE = 1;

        private IntArrayString mAttributesId;
        private LongArrayString mAttributesValue;

        public static BuffData ZERO = new BuffData(0);

        public BuffData(int pId) : base(pId)
        {
            mAttributesId = this.addData(IntArrayString.create(ID_ATT_ID, -1));
            mAttributesValue = this.addData(LongArrayString.create(ID_ATT_VALUE, 0L));
        }

        /// <summary>
        /// Sums every requested id, so getAttribute(a, b) returns value(a) + value(b); lookups go
        /// through getIndexOf on the id array.
        /// </summary>
        public long getAttribute(params int[] pIds)
        {
            long lValue = 0;
            for (int i = 0; i < pIds.Length; i++)
            {
                lValue += mAttributesValue.getValueAt(mAttributesId.getIndexOf(pIds[i]));
            }
            return lValue;
        }

        public BuffData setAttribute(int pId, long pValue)
        {
            // Appending the id first keeps both arrays aligned, so the index found next points at
            // the matching value slot.
            if (!hasAtt(pId))
            {
                mAttributesId.addValue(pId);
            }
            int index = mAttributesId.getIndexOf(pId);
            mAttributesValue.setValueAt(index, pValue);
            return this;
        }

        private BuffData addAttribute(int pId, long pValueAdd)
        {
            // Accumulates: an existing 20 plus an added 5 stores 25.
            setAttribute(pId, getAttribute(pId) + pValueAdd);
            return this;
        }

        public List<int> getAttIdList()
        {
            return mAttributesId.listValues();
        }

        public List<long> getAttValueList()
        {
            return mAttributesValue.listValues();
        }

        public void replaceAttribute(int pIndex, int pId, int pValue)
        {
            // An index past the end is clamped to the current count; with 3 entries, pIndex 7
            // writes at position 3, one past the last entry.
            int index = pIndex < mAttributesId.getTotalValues() ? pIndex : mAttributesId.getTotalValues();
            mAttributesId.setValueAt(index, pId);
            mAttributesValue.setValueAt(index, pValue);
        }

        public bool hasBuffEffect()
        {
            List<long> attList = mAttributesValue.listValues();
            for (int i = 0, l = attList.Count; i < l; i++)
            {
                long attValue = attList[i];
                // Only strictly positive values count, so a set holding only zero or negative
                // values reports no effect.
                if (attValue > 0L)
                {
                    return true;
                }
            }
            return false;
        }

        public void resetAllAtt()
        {
            // Both arrays are cleared together so ids and values stay aligned.
            mAttributesId.clearValue();
            mAttributesValue.clearValue();
        }

        public bool hasAtt(int pId)
        {
            return mAttributesId.getIndexOf(pId) >= 0;
        }

        /// <summary>
        /// Adds pData's values onto this set; copyAllAttributes overwrites them instead.
        /// </summary>
        public void addAllAttributes(BuffData pData)
        {
            List<int> lIds = pData.getAttIdList();
            for (int i = 0, l = lIds.Count; i < l; i++)
            {
                int lId = lIds[i];
                addAttribute(lId, pData.getAttribute(lId));
            }
        }

        public static bool isIncrease(int pId)
        {
            // The listed attribute ids return false, and every other id returns true.
            switch(pId)
            {
                case (int)BuffAttributes.ATTACK_SPEED:
                case (int)BuffAttributes.ENEMY_MOVE_SPEED:
                case (int)BuffAttributes.ANOTHER_DIE:
                case (int)BuffAttributes.MELEE_ATTACK_SPEED:
                case (int)BuffAttributes.RANGED_ATTACK_SPEED:
                case (int)BuffAttributes.DOWNGRADE_COST:
                    return false;
                default:
                    return true;
            }
        }

        public void copyAttribulte(int pId, BuffData pOther)
        {
            setAttribute(pId, pOther.getAttribute(pId));
        }

        public void copyAllAttributes(BuffData pData)
        {
            List<int> lIds = pData.getAttIdList();
            for (int i = 0, l = lIds.Count; i < l; i++)
            {
                int lId = lIds[i];
                copyAttribulte(lId, pData);
            }
        }

        public void printInfo()
        {
        }
    }
}
