/*
 * Displays one selectable item with its icon, name, info text and stars, and lets callers attach
 * handlers to its select button. show restores the position recorded by create, so it does nothing
 * until create has been called once.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using UnityEngine.Events;
//using QuavavexCommon.Multitext;

namespace IdleDefense
{
    public class SelectItemView : MonoBehaviour
    {
        [SerializeField]
        private Image itemIcon;
        [SerializeField]
        private Text itemName;
        [SerializeField]
        private Text itemInfo;
        [SerializeField]
        private Button selectButton;
        public StarViewer starViewerPrefab;

        private ItemData mItemData;
        private Vector3 mDefautlPosition;
        private StarViewer mStarViewer;
        private bool mFirstActive = true;

        public void setData(ItemData pData)
        {
            mItemData = pData;
            // A null item is stored but leaves the previous icon, texts and stars on screen.
            if (mItemData != null)
            {
                itemIcon.setSprite(mItemData.getIcon());
                itemName.setText(mItemData.getName());
                itemInfo.setText(mItemData.getInfo());
                // The cached viewer is passed by ref so showStar can assign it on first use and
                // reuse it on later calls.
                StarViewer.showStar(ref mStarViewer, mItemData.getStars(), starViewerPrefab, itemIcon.transform);
            }
        }

        public void create()
        {
            mDefautlPosition = transform.position;
            mFirstActive = false;
        }

        public ItemData getData()
        {
            return mItemData;
        }

        /// <summary>
        /// Listeners accumulate, and nothing in this class removes earlier ones.
        /// </summary>
        public void addBunttonListener(UnityAction pCallback)
        {
            selectButton.onClick.AddListener(pCallback);
        }

        public void setActiveButton(bool active)
        {
            selectButton.gameObject.SetActive(active);
        }

        public void show()
        {
            // mFirstActive stays true until create runs, so an earlier show leaves the view
            // untouched.
            if (mFirstActive) return;
            transform.position = mDefautlPosition;
            gameObject.SetActive(true);
            selectButton.gameObject.SetActive(true);
        }
    }
}
