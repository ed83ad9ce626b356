/*
 * Keeps the ally roster as a UnitGroup and also buckets the same characters by card type as they
 * are inserted, so queries can walk either the base unit list or the buckets. Filter methods
 * select characters by unlocked, collectable and rarity state, then pick one uniformly at random
 * from the matches, returning null when nothing matches. getUnlockedCharacters and
 * getCollectableCharacters refill one shared list, so a result is only valid until the next call
 * to either. Counts, highest rank and level, and the random pick with exclusions all reuse that
 * buffer. Team members come from the equipped ally ids held by the game play group.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class AlliesGroup : UnitGroup
    {
        /// <summary>
        /// Each inner list holds characters that share one card type, in insertion order. An inner
        /// list is created together with its first character, so none is ever empty.
        /// </summary>
        private List<List<CharacterData>> mAlliesList;
        /// <summary>
        /// Reused buffer returned by both getUnlockedCharacters and getCollectableCharacters; each
        /// call clears it before refilling it.
        /// </summary>
        private List<CharacterData> mUnlockedList;
        public AlliesGroup(int pId) : base(pId)
        {
            mUnlockedList = new List<CharacterData>();
            mAlliesList = new List<List<CharacterData>>();
            // The parser receives this group, and characters it adds through insertData are sorted
            // into mAlliesList, so both lists must exist before this call.
            CharacterDataParser.parser("Data/Allies", this, true);
        }

        public int getTotalAlliesType()
        {
            return mAlliesList.Count;
        }

        public List<CharacterData> getListByIndex(int pIndex)
        {
            return mAlliesList[pIndex];
        }

        public List<CharacterData> getAllCharacters()
        {
            // Reads from the base unit list rather than the buckets and returns a new list, so
            // callers may change it freely.
            List<CharacterData> vCharacters = new List<CharacterData>();
            for (int l = 0; l < this.getTotalUnit(); l++)
            {
                vCharacters.Add(this.getUnitByIndex(l));
            }
            return vCharacters;
        }

        public List<CharacterData> getUnlockedCharacters()
        {
            // Clearing first means that a caller of an earlier getUnlockedCharacters or
            // getCollectableCharacters sees its list replaced by this result.
            mUnlockedList.Clear();
            for (int i = 0; i < this.getTotalUnit(); i++)
            {
                CharacterData unit = this.getUnitByIndex(i);
                if (unit.isUnlocked())
                {
                    mUnlockedList.Add(unit);
                }
            }
            return mUnlockedList;
        }

        public List<CharacterData> getCollectableCharacters()
        {
            // Uses the same shared buffer as getUnlockedCharacters, so this call overwrites
            // whatever that one returned.
            mUnlockedList.Clear();
            for (int i = 0; i < this.getTotalUnit(); i++)
            {
                CharacterData unit = this.getUnitByIndex(i);
                if (unit.isCollectable())
                {
                    mUnlockedList.Add(unit);
                }
            }
            return mUnlockedList;
        }

        /// <summary>
        /// Linear search through every bucket; returns the first character with the id, or null
        /// when none matches.
        /// </summary>
        public CharacterData getCharacterById(int id)
        {
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lists = mAlliesList[i];
                for (int j = 0; j < lists.Count; j++)
                {
                    if (id == lists[j].getId())
                    {
                        return lists[j];
                    }
                }
            }
            return null;
        }

        /**
         -1 all
         */
        private List<CharacterData> getCharactersByRarity(int pRarity)
        {
            // Builds a fresh list on each call, holding only collectable characters; pRarity -1
            // keeps every rarity.
            List<CharacterData> vList = new List<CharacterData>();

            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lists = mAlliesList[i];
                int l = lists.Count;
                for (int j = 0; j < l; j++)
                {
                    CharacterData data = lists[j];
                    if (!data.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == data.getRarity())
                    {
                        vList.Add(data);
                    }
                }
            }
            return vList;
        }

        public CharacterData getRandomCharacter(int pRarity)
        {
            List<CharacterData> vCharacters = getCharactersByRarity(pRarity);

            if (vCharacters.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so the index falls in
                // 0..Count-1; with three candidates it returns 0, 1 or 2.
                return vCharacters[Random.Range(0, vCharacters.Count)];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Candidates are collectable but not yet unlocked. With the default -1 any rarity
        /// qualifies, and the method returns null when no candidate remains.
        /// </summary>
        public CharacterData getRandomLockCharacter(int pRarity = -1)
        {
            List<CharacterData> vCharacters = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lists = mAlliesList[i];
                int l = lists.Count;
                for (int j = 0; j < l; j++)
                {
                    CharacterData data = lists[j];
                    if (data.isUnlocked() || !data.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == data.getRarity())
                    {
                        vCharacters.Add(data);
                    }
                }
            }
            if (vCharacters.Count > 0)
            {
                return vCharacters[Random.Range(0, vCharacters.Count)];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only characters that are not collectable are candidates here, the complement of the
        /// filter in getCharactersByRarity.
        /// </summary>
        public CharacterData getRandomInactiveCharacter(int pRarity = -1)
        {
            List<CharacterData> vCharacters = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lists = mAlliesList[i];
                int l = lists.Count;
                for (int j = 0; j < l; j++)
                {
                    CharacterData data = lists[j];
                    if (data.isCollectable())
                    {
                        continue;
                    }
                    if (pRarity == -1 || pRarity == data.getRarity())
                    {
                        vCharacters.Add(data);
                    }
                }
            }
            if (vCharacters.Count > 0)
            {
                return vCharacters[Random.Range(0, vCharacters.Count)];
            }
            else
            {
                return null;
            }
        }

        public CharacterData getRandomCharacter(List<CharacterData> execpts)
        {
            // This is the shared buffer, so the removals below also change the list that any
            // earlier getCollectableCharacters or getUnlockedCharacters caller is holding.
            List<CharacterData> vCharacters = getCollectableCharacters();
            for (int i = 0, l = execpts.Count; i < l; i++)
            {
                // Remove drops only the first matching entry and ignores entries that are not in
                // the list; execpts must not be null.
                vCharacters.Remove(execpts[i]);
            }
            if (vCharacters.Count > 0)
            {
                return vCharacters[Random.Range(0, vCharacters.Count)];
            }
            else
            {
                return null;
            }
        }

        internal List<CharacterData> getTeamMambers()
        {
            GamePlayGroup lGamePlayGroup = GameData.getInstance().getGamePlayGroup();
            List<int> equippedId = new List<int>();
            for (int i = 0; i < lGamePlayGroup.getEquippedAllies().getTotalValues(); i++)
            {
                // Slot values below zero are skipped as empty slots.
                if (lGamePlayGroup.getEquippedAllies().getValueAt(i) >= 0)
                {
                    equippedId.Add(lGamePlayGroup.getEquippedAllies().getValueAt(i));
                }
            }
            // The result follows bucket order rather than slot order: slots [7, -1, 2], with
            // character 2 bucketed before 7, give [2, 7]. An id that matches no character is
            // dropped.
            List<CharacterData> lEquippedList = new List<CharacterData>();
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lists = mAlliesList[i];
                for (int j = 0; j < lists.Count; j++)
                {
                    if (equippedId.Contains(lists[j].getId()))
                    {
                        lEquippedList.Add(lists[j]);
                    }
                }
            }
            return lEquippedList;
        }

        public int countTotalItem()
        {
            int lTotal = 0;
            // Counts over collectable characters only, through the shared buffer.
            List<CharacterData> lCollectableChar = getCollectableCharacters();
            for (int i = 0, l = lCollectableChar.Count; i < l; i++)
            {
                CharacterData lCharData = lCollectableChar[i];
                // Checks slots 0 to 2 and skips null slots, so two characters with 3 and 1
                // equipped items give 4.
                for (int j = 0; j < 3; j++)
                {
                    ItemData lItemData = lCharData.getEquippedItemAtSlot(j);
                    if (lItemData != null)
                    {
                        lTotal++;
                    }
                }
            }
            return lTotal;
        }

        public void collectableAll()
        {
            // Neither this method nor unlockAll calls save; lockAll does.
            List<CharacterData> vCharacters = getAllCharacters();
            for (int i = 0, l = vCharacters.Count; i < l; i++)
            {
                CharacterData lData = vCharacters[i];
                lData.setCollectable(true);
            }
        }
        public void unlockAll()
        {
            List<CharacterData> vCharacters = getAllCharacters();
            for (int i = 0, l = vCharacters.Count; i < l; i++)
            {
                CharacterData lData = vCharacters[i];
                lData.unlock();
            }
        }
        public void lockAll()
        {
            List<CharacterData> vCharacters = getAllCharacters();
            for (int i = 0, l = vCharacters.Count; i < l; i++)
            {
                CharacterData lData = vCharacters[i];
                lData.lockCharacter();
            }
            // Persists the group after every character has been relocked.
            save();
        }
        public int getHighestRank()
        {
            // Starts at 0, so with no unlocked characters the result is 0; getHighestLevel follows
            // the same pattern.
            int rank = 0;
            List<CharacterData> lChars = getUnlockedCharacters();
            for (int i = 0, l = lChars.Count; i < l; i++)
            {
                CharacterData lData = lChars[i];
                if (lData.getCurrentRank() > rank)
                {
                    rank = lData.getCurrentRank();
                }
            }
            return rank;
        }
        public int getHighestLevel()
        {
            int level = 0;
            List<CharacterData> lChars = getUnlockedCharacters();
            for (int i = 0, l = lChars.Count; i < l; i++)
            {
                CharacterData lData = lChars[i];
                if (lData.getLevel() > level)
                {
                    level = lData.getLevel();
                }
            }
            return level;
        }
        public int countUnlocked()
        {
            return getUnlockedCharacters().Count;
        }
        /// <summary>
        /// minRank is inclusive: rarity 1 with minRank 3 counts unlocked rarity-1 characters of
        /// rank 3 or more.
        /// </summary>
        public int countCharactersHigherRank(int rarity, int minRank)
        {
            int total = 0;
            List<CharacterData> chars = getUnlockedCharacters();
            for (int i = 0, j = chars.Count; i < j; i++)
            {
                CharacterData cData = chars[i];
                if (cData.getRarity() == rarity && cData.getCurrentRank() >= minRank)
                {
                    total++;
                }
            }
            return total;
        }

        public override T insertData<T>(int pIndex, T pData)
        {
            // base.insertData runs first, so the character is in the base unit list before it is
            // bucketed.
            T lData = base.insertData<T>(pIndex, pData);
            bool lInsert = false;
            // T must be CharacterData. Otherwise the as-cast gives null and getCardType below
            // throws.
            CharacterData lChar = lData as CharacterData;
            for (int i = 0; i < mAlliesList.Count; i++)
            {
                List<CharacterData> lList = mAlliesList[i];
                // A bucket's type is taken from its first element; inserting types 3, 5, 3 yields
                // buckets [[a, c], [b]].
                if (lList[0].getCardType() == lChar.getCardType())
                {
                    lList.Add(lChar);
                    lInsert = true;
                    break;
                }
            }
            // No bucket of that type exists yet, so a new one starts with this character.
            if (!lInsert)
            {
                List<CharacterData> lList = new List<CharacterData>();
                lList.Add(lChar);
                mAlliesList.Add(lList);
            }
            return lData;
        }

    }

}
