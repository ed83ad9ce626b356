/*
 * Fills a reward row with a description text, a quantity passed through LogicGeneral.formatUnit
 * with 3 as argument, and an icon sprite.
 */
using UnityEngine.UI;
using UnityEngine;

namespace IdleDefense
{
    public class ArtifactReward : MonoBehaviour
    {
        public RectTransform selfTransform;
        public Text description;
        public Text rewardQuantity;
        public Image icon;
        
        public void setReward(string pInfo, long pQuantity, Sprite pIcon)
        {
            description.text = pInfo;
            rewardQuantity.text = LogicGeneral.formatUnit(pQuantity.ToString(), 3);
            icon.sprite = pIcon;
        }
    }
}
