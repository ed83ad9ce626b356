/*
 * Records per-tutorial ready and completed flags in three persisted parallel arrays. The position
 * of an id in mTutIds is the index into the other two arrays. The setters append all three arrays
 * together for a new id and save the group. The query methods treat an unknown id as neither ready
 * nor completed.
 */
using ralderix;

namespace IdleDefense
{
    public class TutGroup : DataGroup
    {
        /// <summary>
        /// Tutorial ids passed to the setters and queries.
        /// </summary>
        public const int TUT_ACTIVE_SKILL = 0;
        public const int TUT_UPGRADE_HERO = 1;
        public const int TUT_EQUIP_HERO = 2;
        public const int TUT_RECIEVE_ITEM = 3;
        public const int TUT_RECIEVE_SAME_SLOT_ITEM = 4;
        public const int TUT_GO_HOME = 5;
        public const int TUT_AFTER_GO_HOME = 6;
        public const int TUT_POWER_UP = 7;
        public const int TUT_FREE_CHEST = 8;
        /// <summary>
        /// The ids seen so far, in first-use order. Index i of mTutCompleteStates and of mTutReady
        /// belongs to the id at index i.
        /// </summary>
        private IntArrayString mTutIds;
        private IntArrayString mTutCompleteStates;
        private IntArrayString mTutReady;
        public TutGroup(int pId) : base(pId)
        {
            this.mTutIds = addData(IntArrayString.create(0, 0));
            this.mTutCompleteStates = addData(IntArrayString.create(1, 0));
            this.mTutReady = addData(IntArrayString.create(2, 0));
        }
        /// <summary>
        /// An unknown id is appended with ready=1 and completed=0, keeping all three arrays the
        /// same length.
        /// </summary>
        public void setTutReady(int pId)
        {
            int indexOf = this.mTutIds.getIndexOf(pId);
            if (indexOf >= 0)
            {
                this.mTutReady.setValueAt(indexOf, 1);
            }
            else
            {
                this.mTutIds.addValue(pId);
                this.mTutReady.addValue(1);
                this.mTutCompleteStates.addValue(0);
            }
            save();
        }
        /// <summary>
        /// For example, a new id 5 appends 5 to the ids, 1 to completed and 0 to ready. Returns
        /// this for chaining.
        /// </summary>
        public TutGroup setTutCompleted(int pId)
        {
            int indexOf = this.mTutIds.getIndexOf(pId);
            if (indexOf >= 0)
            {
                this.mTutCompleteStates.setValueAt(indexOf, 1);
            }
            else
            {
                this.mTutIds.addValue(pId);
                this.mTutCompleteStates.addValue(1);
                this.mTutReady.addValue(0);
            }
            save();
            return this;
        }
        public bool isTutCompleted(int pId)
        {
            int indexOf = this.mTutIds.getIndexOf(pId);
            return indexOf >= 0 && this.mTutCompleteStates.getValueAt(indexOf) != 0;
        }
        /// <summary>
        /// Returns true as soon as any listed, known id has a non-zero ready flag. Unknown ids are
        /// skipped, and an empty argument list gives false.
        /// </summary>
        public bool isReady(params int[] pIds)
        {
            bool flag = false;
            for (int i = 0; i < pIds.Length; i++)
            {
                if (flag)
                {
                    break;
                }
                int indexOf = this.mTutIds.getIndexOf(pIds[i]);
                if (indexOf >= 0)
                {
                    flag = (this.mTutReady.getValueAt(indexOf) != 0);
                }
            }
            return flag;
        }
        /// <summary>
        /// Checks the completed flag and then the ready flag of each known id, stopping at the
        /// first set flag. True means some listed id is completed or ready.
        /// </summary>
        public bool isReadyOrComplete(params int[] pIds)
        {
            bool flag = false;
            for (int i = 0; i < pIds.Length; i++)
            {
                int indexOf = this.mTutIds.getIndexOf(pIds[i]);
                if (indexOf >= 0)
                {
                    flag = (this.mTutCompleteStates.getValueAt(indexOf) != 0);
                    if (flag)
                    {
                        break;
                    }
                    flag = (this.mTutReady.getValueAt(indexOf) != 0);
                    if (flag)
                    {
                        break;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// Clears both flags at every index but keeps the recorded ids.
        /// </summary>
        public void resetAllTutorial()
        {
            for (int i = 0; i < this.mTutCompleteStates.getTotalValues(); i++)
            {
                this.mTutCompleteStates.setValueAt(i, 0);
                this.mTutReady.setValueAt(i, 0);
                save();
            }
        }
        /// <summary>
        /// Clears both flags for the id's index without calling save.
        /// </summary>
        public void resetTutorial(int pId)
        {
            int indexOf = this.mTutIds.getIndexOf(pId);
            this.mTutCompleteStates.setValueAt(indexOf, 0);
            this.mTutReady.setValueAt(indexOf, 0);
        }
    }
}
