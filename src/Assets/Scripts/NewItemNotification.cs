/*
 * Shows a world-space notice for a newly received item: a character icon, an item icon and a row
 * of stars on a Spine animation. The notice follows a UI object on screen. show fills the sprites,
 * rewires the given button to open the equip scene for that character, and plays the animation,
 * hiding the notice when its callback fires. While active, Update keeps the notice at the UI
 * object's position, and disabling it also deactivates that UI object, so the pair vanish
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ralderix;
using Fabric.Crashlytics;

namespace IdleDefense
{
    public class NewItemNotification : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation mSkeleton;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher1;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher2;
        [SerializeField, Spine.Unity.SpineAnimation()]
        private string mShowoffAnimation;
        [SerializeField]
        private HorizontalAlignment mStarsAlignment;
        [SerializeField]
        private List<SpriteRenderer> mStarRenderers = new List<SpriteRenderer>();

        private Transform mRelatedUIObj;
        private bool mAlwaysOnTop;
        public void show(CharacterData pCharacterData, ItemData pItem, bool pAlwaysOnTop, Transform pRelatedUIObj, Button pButton)
        {
            mAlwaysOnTop = pAlwaysOnTop;
            mRelatedUIObj = pRelatedUIObj;
            // Clearing first stops repeated show calls on a reused button from stacking click
            // handlers.
            pButton.onClick.RemoveAllListeners();
            pButton.onClick.AddListener(() =>
            {
                MenuScene.instance.showEquipCharacterScene();
                MenuScene.instance.equipCharacterScene.equipCharacterView.showCharacter(pCharacterData);
            });
            gameObject.SetActive(true);
            Sprite characterIcon = pCharacterData.getIcon();
            Sprite itemIcon = pItem.getIcon();
            mSpriteAttacher1.sprite = characterIcon;
            mSpriteAttacher2.sprite = itemIcon;

            // The callback hides this object, which runs OnDisable and so hides the related UI
            // object as well.
            mSkeleton.playFromStart(mShowoffAnimation, false, null, (Spine.TrackEntry trackEntry) =>
            {
                gameObject.SetActive(false);
            });
            mStarRenderers.free();
            SpritesCollection.populateStars15(mStarRenderers, pItem.getStars(), mStarsAlignment.transform);
            for (int i = 0; i < mStarRenderers.Count; i++)
            {
                SpriteRenderer starRenderer = mStarRenderers[i];
                // Raises star i's sorting order by i, so each later star draws over the earlier
                // ones.
                starRenderer.sortingOrder += i;
                mStarRenderers[i].transform.localRotation = Quaternion.identity;
            }
            mStarsAlignment.Align();
            SoundManager.getInstance().onItemReceived();
        }

        private void OnDisable()
        {
            if (mRelatedUIObj != null) mRelatedUIObj.gameObject.SetActive(false);
        }

        private void Update()
        {
            // The notice follows its UI object only when it must stay on top or no menu panel is
            // open; otherwise it is parked at (100, 100, 100). Scale is one over the camera size
            // ratio, so a ratio of 2 gives half scale.
            if (mAlwaysOnTop || !MenuScene.instance.isThereAnyPanelActive())
            {
                transform.position = mRelatedUIObj.position;
                transform.localScale = Vector3.one / CameraRenderer.instance.getCameraSizeRatio();
                // Icons are reset to zero world rotation every frame so they stay upright whatever
                // the parent does.
                mSpriteAttacher1.transform.rotation = Quaternion.identity;
                mSpriteAttacher2.transform.rotation = Quaternion.identity;
            }
            else
            {
                transform.position = Vector3.one*100;
            }
           
        }
    } 
}
