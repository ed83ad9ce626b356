/*
 * Popup comparing a character's current item with a newly found one, where a button on each item
 * view makes the choice. Keeping the current item hides the new view; selecting the new one equips
 * it and hides the current view. Either way a gold effect plays from the hidden view, the kept
 * view moves to the centre, and the panel hides after 1.25 s, clearing the effect. initialize
 * wires the buttons and creates both views, and setData must run before a press because selecting
 * uses the stored character.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SelectItemPopup : BasePanel
    {
        [Header("* Item info")]
        [SerializeField]
        private Text mCharacterName;
        [SerializeField]
        private Image mCharacterIcon;
        [SerializeField]
        private SelectItemView mCurrentItemView;
        [SerializeField]
        private SelectItemView mNewItemView;

        [SerializeField]
        private Transform mGoldIconPoint;

        private CharacterData mCharacterData;
        private Coroutine mCollectCoroutine;

        /// <summary>
        /// Gold effect from the last choice, kept so hidePanel can clear and disable it.
        /// </summary>
        private ralderix.CustomFX mCustomFX;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Both views are shown again on each enable because the previous choice deactivated
            // one of them.
            mNewItemView.show();
            mCurrentItemView.show();
        }

        public override void initialize()
        {
            base.initialize();
            mType = Type.Popup;
            mCurrentItemView.addBunttonListener(btnKeepCurrentItem_Pressed);
            mNewItemView.addBunttonListener(btnSelectNewItem_Pressed);

            mCurrentItemView.create();
            mNewItemView.create();
        }

        public void setData(CharacterData pCharacterData, ItemData pCurrentItem, ItemData pSelectItem)
        {
            mCharacterData = pCharacterData;
            UIHelper.setText(mCharacterName, mCharacterData.getName());
            UIHelper.setSprite(mCharacterIcon, mCharacterData.getUnlockedIcon());

            mCurrentItemView.setData(pCurrentItem);
            mNewItemView.setData(pSelectItem);
        }

        public override void hidePanel()
        {
            onDidHide();
            if (mCustomFX != null)
            {
                mCustomFX.clear();
                mCustomFX.enabled = false;
            }
            mCustomFX = null;
        }

        private void btnKeepCurrentItem_Pressed()
        {
            mCurrentItemView.setActiveButton(false);
            mNewItemView.SetActive(false);

            exchangeItemValue(mNewItemView.transform.position);

            LeanTween.moveLocal(mCurrentItemView.gameObject, Vector3.zero, 0.25f).setDelay(0.25f);
            // Invoke by name runs hidePanel after 1.25 s, well after the 0.25 s delay plus 0.25 s
            // move of the kept view.
            Invoke("hidePanel", 1.25f);
        }

        private void btnSelectNewItem_Pressed()
        {
            ItemData itemData = mNewItemView.getData();
            // The item is equipped into the slot matching its own item type.
            mCharacterData.equipItem(itemData.getItemType(), itemData);

            mNewItemView.setActiveButton(false);
            mCurrentItemView.SetActive(false);

            exchangeItemValue(mCurrentItemView.transform.position);

            LeanTween.moveLocal(mNewItemView.gameObject, Vector3.zero, 0.25f).setDelay(0.25f);
            Invoke("hidePanel", 1.25f);
        }

        private void exchangeItemValue(Vector3 pPosition)
        {
            // The amount returned by addGoldOfCurrentWave is shown in the effect, shortened with a
            // unit suffix by formatUnit.
            NetBigInteger noGoldPromoted = LogicGeneral.addGoldOfCurrentWave();
            mCustomFX = CanvasFX.playGoldFX(pPosition, LogicGeneral.formatUnit(noGoldPromoted.ToString(), 3));
        }
    }
}
