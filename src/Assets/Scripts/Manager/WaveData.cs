/*
 * Describes one wave as a list of enemy-id and count pairs and turns it either into CharacterData
 * entries or into spawned controllers. Vector2.x holds the enemy id and y holds the count.
 * mSpawnQuantity tracks the counts still left to spawn during spawn.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class WaveData
    {
        private int mWave;
        private List<Vector2> mData;
        private List<int> mSpawnQuantity;
        public WaveData()
        {
        }
        public int getTotalEnemies()
        {
            int num = 0;
            foreach (Vector2 current in this.mData)
            {
                num += (int)current.y;
            }
            return num;
        }
        /// <summary>
        /// pValues is the wave number followed by id and count pairs, so its length must be odd.
        /// For example, (3, 101, 2, 102, 1) gives wave 3 with pairs (101, 2) and (102, 1), 3
        /// enemies in total.
        /// </summary>
        private WaveData init(params int[] pValues)
        {
            this.mWave = pValues[0];
            this.mSpawnQuantity = new List<int>();
            this.mData = new List<Vector2>();
            for (int i = 1; i < pValues.Length; i += 2)
            {
                this.mData.Add(new Vector2((float)pValues[i], (float)pValues[i + 1]));
                this.mSpawnQuantity.Add(0);
            }
            return this;
        }
        public static WaveData create(params int[] pValues)
        {
            return new WaveData().init(pValues);
        }
        /// <summary>
        /// Appends, without clearing pList, each enemy's data count times, grouped by entry rather
        /// than interleaved.
        /// </summary>
        public void fillEnemies(List<CharacterData> pList, EnemiesGroup pEnemiesGroup)
        {
            for (int i = 0; i < this.mData.Count; i++)
            {
                int num = (int)this.mData[i].y;
                if (num > 0)
                {
                    for (int j = 0; j < num; j++)
                    {
                        pList.Add(pEnemiesGroup.getUnitById((int)this.mData[i].x));
                    }
                }
            }
        }
        /// <summary>
        /// Spawns in rounds, taking one enemy from each entry that still has a count. With (101, 2)
        /// and (102, 1), the order is 101, 102, 101.
        /// </summary>
        public void spawn(GameManager pGameManager, List<GameCharacterController> pEnemyList)
        {
            pEnemyList.Clear();
            int num = 0;
            for (int i = 0; i < this.mSpawnQuantity.Count; i++)
            {
                this.mSpawnQuantity[i] = (int)this.mData[i].y;
                num += this.mSpawnQuantity[i];
            }
            if (num > 0)
            {
                while (true)
                {
                    num = 0;
                    for (int j = 0; j < this.mSpawnQuantity.Count; j++)
                    {
                        int num2 = this.mSpawnQuantity[j];
                        if (num2 > 0)
                        {
                            GameCharacterController gameCharacterController = pGameManager.spawnEnemy((int)this.mData[j].x);
                            // A null controller is left out of the list, but its count still goes
                            // down, so the loop still ends.
                            if (gameCharacterController != null)
                            {
                                pEnemyList.Add(gameCharacterController);
                            }
                            num2--;
                            this.mSpawnQuantity[j] = num2;
                        }
                        num += num2;
                    }
                    if (num <= 0)
                    {
                        break;
                    }
                }
            }
        }
    }
}
