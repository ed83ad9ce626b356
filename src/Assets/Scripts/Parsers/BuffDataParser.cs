/*
 * Reads the artifact and item bonus tables from JSON into the caller's lists. JsonUtility fills
 * BuffListHelper, whose data field holds one BuffHelper per row. The two public methods share the
 * private loader and then pick the columns each bonus type needs.
 */
using ralderix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// JsonUtility cannot read a bare top-level array, so the rows sit under a "data" field.
    /// </summary>
    [Serializable]
    class BuffListHelper
    {
        public List<BuffHelper> data;
    }

    /// <summary>
    /// Field names must match the JSON keys exactly for JsonUtility to fill them.
    /// </summary>
    [Serializable]
    class BuffHelper
    {
        public int ID;
        public int ImageID;
        public string Bonus;
        public int Start;
        public float Step;
        public int ValuePerStep;
        public int CostPerStep;
        public int Maximum;
        public int Type;
        public int Slot;
        public string Increase;
        public int Primary;
        public int TextID;
        public int ArtifactName;
    }

    public class BuffDataParser
    {
        public BuffDataParser()
        {
        }
        /// <summary>
        /// Appends to pList in file order. Primary becomes true for any non-zero value.
        /// </summary>
        public static void parserArtifactBonus(string pFilePath, List<ArtifactBonus> pList)
        {
            BuffListHelper buffListHelper = parser(pFilePath);
            for (int i = 0; i < buffListHelper.data.Count; i++)
            {
                BuffHelper buffHelper = buffListHelper.data[i];
                ArtifactBonus pData = ArtifactBonus.create(buffHelper.ID, buffHelper.ImageID, buffHelper.Start, buffHelper.Step, buffHelper.ValuePerStep, buffHelper.Maximum, !(buffHelper.Primary == 0), buffHelper.TextID, buffHelper.ArtifactName);
                pList.Add(pData);
            }
        }
        /// <summary>
        /// Appends to pList. Item bonuses use Increase instead of ImageID, Primary and
        /// ArtifactName.
        /// </summary>
        public static void parserItemBonus(string pFilePath, List<ItemBonus> pList)
        {
            BuffListHelper buffListHelper = parser(pFilePath);
            for (int i = 0; i < buffListHelper.data.Count; i++)
            {
                BuffHelper buffHelper = buffListHelper.data[i];
                ItemBonus pData = ItemBonus.create(buffHelper.ID, buffHelper.Start, buffHelper.Step, buffHelper.ValuePerStep, buffHelper.Maximum, buffHelper.Increase, buffHelper.TextID);
                pList.Add(pData);
            }
        }
        private static BuffListHelper parser(string pFilePath)
        {
            string textContent = ParserUtils.getTextContent(pFilePath, true);
            return JsonUtility.FromJson<BuffListHelper>(textContent);
        }
    }
}
