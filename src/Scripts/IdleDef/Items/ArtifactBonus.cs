/*
 * Adds artifact display data to a BonusData: a primary flag, an image id and a localized name key.
 * Instances come from create, which calls the protected BonusData.init and then fills these
 * fields. getIcon and getSymbol fetch two variants of the same image through
 * Utils.getArtifactIcon.
 */
using UnityEngine;

namespace IdleDefense
{

    public class ArtifactBonus : BonusData
    {
        private string mInfo;
        private bool mPrimary;
        private int mImageId;
        private int mNameTextId;

        public ArtifactBonus()
        {

        }

        internal string getInfo()
        {
            // An empty string is returned as null, so callers only need to check for null.
            return !string.IsNullOrEmpty(mInfo) ? mInfo : null;
        }

        internal Sprite getIcon()
        {
            return Utils.getArtifactIcon(mImageId, false);
        }

        internal Sprite getSymbol()
        {
            // Uses the same image id as getIcon, with the flag set to true.
            return Utils.getArtifactIcon(mImageId, true);
        }

        public bool isPrimary()
        {
            return mPrimary;
        }

        public int getImageId()
        {
            return mImageId;
        }

        public string getName()
        {
            return Lang.get(mNameTextId);
        }

        public static ArtifactBonus create(int pId, int pImageID, int pStart, float pStep, int pValuePerStep, int pMaximum, bool pPrimary, int pTextID, int pNameTextID)
        {
            ArtifactBonus lBonus = new ArtifactBonus();
            lBonus.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
            lBonus.mPrimary = pPrimary;
            lBonus.mImageId = pImageID;
            lBonus.mNameTextId = pNameTextID;
            return lBonus;
        }
    }

}
