/*
 * Fills a grid of statistic lines with the allies' artifact bonuses each time the panel is
 * enabled. For each entry in the artifact group's bonus info list, it picks a localized format
 * string by bonus id and reads the matching attribute value from the allies' buff data. It then
 * fills a pooled StatisticLine with the formatted text, the bonus symbol and a row number shared
 * by each pair of lines. A spacer line is then moved to the end of the grid and shown or hidden by
 * the parity of the last row number.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class AttributesStaticPanel : BasePanel
    {
        [SerializeField]
        private Transform mGrid;
        [SerializeField]
        private List<StatisticLine> mInfoLines;
        [SerializeField]
        private GameObject mEmptyLine;

        protected override void OnEnable()
        {
            base.OnEnable();
            mInfoLines.free();
            BuffData buffData = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus();
            List<int> ids = buffData.getAttIdList();
            List<long> values = buffData.getAttValueList();
            ArtifactGroup artifactGroup = GameData.getInstance().getArtifactGroup();
            List<ArtifactBonus> bonusInfoList = artifactGroup.getBonusInfoList();
            int order = 0;
            for (int i = 0; i < bonusInfoList.Count; i++)
            {
                long value = 0;
                string name = string.Empty;
                // Ids that have no case here, such as 11 and 12, leave name at its initial value.
                switch (bonusInfoList[i].getId())
                {
                    case 0:
                        name = Lang.get(150);
                        break;
                    case 1:
                        name = Lang.get(151);
                        break;
                    case 2:
                        name = Lang.get(152);
                        break;
                    case 3:
                        name = Lang.get(153);
                        break;
                    case 4:
                        name = Lang.get(154);
                        break;
                    case 5:
                        name = Lang.get(155);
                        break;
                    case 6:
                        name = Lang.get(156);
                        break;
                    case 7:
                        name = Lang.get(157);
                        break;
                    case 8:
                        name = Lang.get(158);
                        break;
                    case 9:
                        name = Lang.get(159);
                        break;
                    case 10:
                        name = Lang.get(160);
                        break;
                    case 13:
                        name = Lang.get(161);
                        break;
                    case 14:
                        name = Lang.get(162);
                        break;
                }
               
                // order goes up on every even index, so two consecutive lines share a number:
                // indices 0 and 1 get 1, 2 and 3 get 2, and so on, and after n lines order equals
                // n/2 rounded up.
                if (i % 2 == 0)
                {
                    order++;
                }
                value = buffData.getAttribute(bonusInfoList[i].getId());
                // The first serialized line is the template passed to obtain, so mInfoLines needs
                // at least one entry when this runs.
                StatisticLine info = mInfoLines.obtain(mInfoLines[0].gameObject, mGrid);
                // name acts as the format string, with the unit-formatted value inserted as its
                // argument.
                info.setShow(string.Format(name, LogicGeneral.formatUnit(value.ToString())), bonusInfoList[i].getSymbol(), order);
                info.SetActive(true);
            }
            // Moving the spacer last keeps it after every line obtained above. It shows when the
            // final order is odd: two bonuses give order 1 and show it, and four give order 2 and
            // hide it.
            mEmptyLine.transform.SetAsLastSibling();
            mEmptyLine.SetActive(!(order%2 == 0));
        }

    } 
}
