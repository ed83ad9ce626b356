/*
 * Represents one unlocked artifact owned by an ArtifactGroup. Its name and icon come from the
 * group's bonus info entry whose id matches getInfoId. Its description lists each positive
 * attribute of its real buff data using the matching entry's localized text, and its star count is
 * read from real power. unlock sets the base power from the rune cost paid, and the upgrade check
 * asks the currency group to pay the current upgrade cost.
 */
using System.Collections.Generic;
using System.Text;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class ArtifactData : BaseItemData
    {

        private ArtifactGroup mArtifactGroup;

        public ArtifactData(int pId, ArtifactGroup pArtifactGroup) : base(pId)
        {

            mArtifactGroup = pArtifactGroup;
        }

        public long getUpgradeCost()
        {
            return LogicGeneral.calcArtifactUpgradeCost(this);
        }

        public ArtifactGroup getArtifactGroup()
        {
            return mArtifactGroup;
        }

        public override string getName()
        {
            List<ArtifactBonus> lBonusInfos = mArtifactGroup.getBonusInfoList();
            for (int i = 0, l = lBonusInfos.Count; i < l; i++)
            {
                ArtifactBonus lBonus = lBonusInfos[i];
                if (lBonus.getId() == getInfoId())
                {
                    return lBonus.getName();
                }
            }
            // Returned when no bonus info entry has this artifact's info id.
            return "noname";
        }

        public override string getInfo()
        {

            StringBuilder lBonusDescriptions = new StringBuilder();
            List<ArtifactBonus> lBonusInfos = mArtifactGroup.getBonusInfoList();
            BuffData lBonus = getRealBuffData();
            List<int> lAttIds = lBonus.getAttIdList();
            for (int i = 0, l = lAttIds.Count; i < l; i++)
            {
                int attId = lAttIds[i];
                long value = lBonus.getAttribute(attId);
                // Zero or negative values, and ids with no matching bonus info, add no line. Every
                // added line ends with a newline, the last one included.
                if (value > 0L)
                {
                    for (int j = 0, k = lBonusInfos.Count; j < k; j++)
                    {
                        ArtifactBonus artifactBonus = lBonusInfos[j];
                        if (artifactBonus.getId() == attId)
                        {
                            lBonusDescriptions.Append(ralderix.Utils.formatString(Lang.get(artifactBonus.getTextId()), value));
                            lBonusDescriptions.Append(System.Environment.NewLine);
                            break;
                        }
                    }
                }
            }
            return lBonusDescriptions.ToString();
        }

        public override Sprite getIcon()
        {
            List<ArtifactBonus> lBonusInfos = mArtifactGroup.getBonusInfoList();
            for (int i = 0, l = lBonusInfos.Count; i < l; i++)
            {
                ArtifactBonus lBonus = lBonusInfos[i];
                if (lBonus.getId() == getInfoId())
                {
                    return Utils.getArtifactIcon(lBonus.getImageId(), false);
                }
            }
            return null;
        }

        public override int getStars()
        {
            long lPower = this.getRealPower();
            // The power threshold doubles with each star: up to 200 gives 1 star, up to 400 gives
            // 2, so 300 gives 2. Anything above 100 * 2^15 = 3,276,800 caps at 15.
            for (int i = 1; i <= 15; i++)
            {
                if (lPower <= (100 * Mathf.Pow(2, i)))
                {
                    return i;
                }
            }
            return 15;
        }

        public override void updateRealAtt(bool pForce = false)
        {

        }

        public void unlock(long pCost)
        {
            // The new base power is computed from the current base power and the rune cost that
            // was paid.
            setBasePower(LogicGeneral.calcArtifactRunePower(getBasePower(), pCost));
        }

        public bool checkUpgradeable(CurrencyGroup pCurrencyGroup, ArtifactGroup pArtifactGroup)
        {
            long lCost = getUpgradeCost();
            // The result is whatever payRune returns for the current upgrade cost; nothing on the
            // artifact changes here.
            if (pCurrencyGroup.payRune(lCost))
            {
                return true;
            }
            return false;
        }
    }

}
