/*
 * Manages one ally slot: it tracks which ally type is equipped, how many slot units its spawned
 * characters use, and a respawn timer. equipAllies sets the capacity, then either spawns a full
 * set at once or, on a switch, removes the old characters from play. After that, update advances
 * the timer and asks the GameManager to spawn until the capacity is used. onQuantityChanged must
 * be called when a managed character is removed, so that its slot cost is freed for respawning.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class AlliesEquipSlot
    {
        /// <summary>
        /// Controllers spawned by this slot; each one adds its ally's getSlot cost to
        /// mCurrentSlotAlloc.
        /// </summary>
        public List<GameCharacterController> mManageList;

        private GameManager mGameManager;
        private CharacterData mAllies;
        private int mSlotIndex;
        private int mCurrentSlotAlloc;
        private int mMaxSlotQuantity;
        private float mSecondsElapsed;

        /// <summary>
        /// True right after a switch, so the first replacement spawns with zero delay; spawnAllies
        /// clears it.
        /// </summary>
        private bool mJustSwitch;

        public AlliesEquipSlot(int pSlotIndex, GameManager pGameManager)
        {
            this.mSlotIndex = pSlotIndex;
            this.mGameManager = pGameManager;
            this.mManageList = new List<GameCharacterController>();
        }

        public int getSlotIndex()
        {
            return this.mSlotIndex;
        }

        public CharacterData getData()
        {
            return this.mAllies;
        }

        public void equipAllies(CharacterData pAllies, bool pNewGame, int pMax = -1)
        {
            // Capacity is counted in slot units: pMax=3 with an ally costing 2 gives 6, which is
            // room for three. The default of -1 makes the product negative, and that is clamped to
            // 1.
            this.mMaxSlotQuantity = pMax * (pAllies != null ? pAllies.getSlot() : 1);
            if (this.mMaxSlotQuantity < 0) this.mMaxSlotQuantity = 1;

            if (pNewGame || this.mAllies == null)
            {
                mJustSwitch = false;
                this.mAllies = pAllies;
                this.mSecondsElapsed = 0;
                this.mCurrentSlotAlloc = 0;
                this.mManageList.Clear();
                this.fullSpawn();
            }
            else if (this.mAllies != pAllies)
            {
                // The old characters stay in mManageList and their units stay allocated until
                // onQuantityChanged removes each one, so nothing new spawns before that.
                mJustSwitch = true;
                // change ally -> kill all current character
                for (int i = 0, n = mManageList.Count; i < n; ++i)
                {
                    GameCharacterController controller = mManageList[i];
                    controller.onDeath(null);
                    controller.transform.position = new Vector3(10000, 10000);
                }
                mSecondsElapsed = 0;
                this.mAllies = pAllies;
            }
        }

        public bool needSpawn()
        {
            // Spawning is allowed only while the free units cover the cost of one more ally.
            return this.mAllies != null && (this.mMaxSlotQuantity - this.mCurrentSlotAlloc >= mAllies.getSlot());
        }

        public void update(float pSecondsElapsed)
        {
            if (needSpawn())
            {
                mSecondsElapsed += pSecondsElapsed;
                float max = getRespawnTime();
                // The loop catches up on several spawns in one long frame. With a 2s respawn and
                // 4.5s accumulated, two allies spawn and 0.5s carries over. max is read again
                // because the first spawn clears mJustSwitch.
                while (mSecondsElapsed >= max && needSpawn())
                {
                    mSecondsElapsed -= max;
                    spawnAllies();
                    max = getRespawnTime();

                }
            }
        }

        /// <summary>
        /// Only removals are handled, and adds return false. Returns true when the controller
        /// belonged to this slot and its cost was released.
        /// </summary>
        public bool onQuantityChanged(GameCharacterController pAllies, bool pAdd)
        {
            if (pAllies != null && !pAdd)
            {
                if (mManageList.Remove(pAllies))
                {
                    this.mCurrentSlotAlloc -= pAllies.getData().getSlot();
                    return true;
                }
            }
            return false;
        }

        public void fullSpawn()
        {
            this.mSecondsElapsed = 0.0f;
            while (this.needSpawn())
            {
                spawnAllies();
            }
        }

        private void spawnAllies()
        {
            this.mManageList.Add(mGameManager.spawnAllies(this));
            this.mCurrentSlotAlloc += this.mAllies.getSlot();
            mJustSwitch = false;
        }

        private float getRespawnTime()
        {
            return mJustSwitch ? 0 : mAllies.getRespawnTime();
        }

        /// <summary>
        /// The fraction of the current respawn wait that has passed: 1 when the wait is zero, and 0
        /// with no ally equipped.
        /// </summary>
        public float getCooldownProgress()
        {
            if (mAllies != null)
            {
                float max = getRespawnTime();
                return max > 0 ? mSecondsElapsed / max : 1.0f;
            }
            return 0.0f;
        }
    }
}
