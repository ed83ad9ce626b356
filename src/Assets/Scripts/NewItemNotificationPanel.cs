/*
 * Announces dropped items, one entry per item across all characters, using two pools that grow on
 * demand: UI root objects cloned under the grid and world-space NewItemNotification instances. An
 * object counts as free while it is inactive, so callers activate what they take right away. When
 * the drop comes from an egg, a flying icon first moves from the egg's screen position to each
 * root before the notice is shown there; otherwise the notice is shown at once. The panel hides
 * itself four seconds after the latest call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Fabric.Crashlytics;

namespace IdleDefense
{
    public class NewItemNotificationPanel : BasePanel
    {
        [Header("List Item")]
        [SerializeField]
        private Transform mGrid;
        [SerializeField]
        private GameObject mRelatedUIObj;
        [SerializeField]
        private NewItemNotification mNonUINotificationPrefab;
        [SerializeField]
        private Image mFlyingIcon;
        [SerializeField]
        private Transform mStarsGrid;
        [SerializeField]
        private List<Image> mStars;

        private List<NewItemNotification> mNoticesOnBattle = new List<NewItemNotification>();
        private List<GameObject> rootNotices = new List<GameObject>();

        public override void initialize()
        {
            base.initialize();
            mType = Type.Panel;
        }

        public void show(Dictionary<CharacterData, List<ItemData>> droppedItems, bool alwaysOnTop, Transform fromEgg)
        {
            if (fromEgg != null)
            {
                Vector3 canvasPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(fromEgg);
                mFlyingIcon.gameObject.SetActive(true);
                mFlyingIcon.transform.position = canvasPos;
            }
            // Deactivating every pooled object returns them all to the free state before the new
            // drop is laid out. The loop reads rootNotices with the same index, so that list must
            // be at least as long as mNoticesOnBattle.
            for (int i = 0; i < mNoticesOnBattle.Count; i++)
            {
                mNoticesOnBattle[i].gameObject.SetActive(false);
                rootNotices[i].gameObject.SetActive(false);
            }

            foreach (KeyValuePair<CharacterData, List<ItemData>> dic in droppedItems)
            {
                foreach (ItemData data in dic.Value)
                {
                    GameObject rootObject = getFreeUIRootObject();
                    // Activated right away so the next getFreeUIRootObject call in this loop skips
                    // it.
                    rootObject.SetActive(true);
                    if (fromEgg != null)
                    {
                        showAnimationFx(dic.Key, data, rootObject.gameObject, alwaysOnTop, data.getStars());
                    }
                    else
                    {
                        NewItemNotification notice = getFreeNonUINotice();
                        notice.show(dic.Key, data, alwaysOnTop, rootObject.transform, rootObject.GetComponent<Button>());
                    }
                }
            }
            // Cancelling first restarts the four-second timer, so a second drop two seconds after
            // the first keeps the panel up until four seconds after the second.
            CancelInvoke("hidePanel");
            Invoke("hidePanel", 4f);
        }

        private void showAnimationFx(CharacterData characterData, ItemData item, GameObject canvasRealtedObj, bool alwaysOnTop, int starCount)
        {
            mFlyingIcon.sprite = item.getIcon();
            mStars.free();
            for (int i = 0; i < starCount; i++)
            {
                // The first star image is the template passed to obtain, so mStars must hold at
                // least one entry; one star is obtained per star of the item.
                Image star = mStars.obtain(mStars[0].gameObject, mStarsGrid);
                star.SetActive(true);
            }
            
            // Cancelling with the completion callback ends a flight still in progress for an
            // earlier item at once and shows that item's notice, so with three items in one call
            // only the last actually flies.
            LeanTween.cancel(mFlyingIcon.gameObject, true);
            // Needed again because the cancelled flight's callback has just hidden the icon.
            mFlyingIcon.gameObject.SetActive(true);
            LeanTween.move(mFlyingIcon.gameObject, canvasRealtedObj.transform, 0.25f).setOnComplete(() =>
            {
                mFlyingIcon.gameObject.SetActive(false);
                var notice = getFreeNonUINotice();
                notice.show(characterData, item, alwaysOnTop, canvasRealtedObj.transform, canvasRealtedObj.GetComponent<Button>());
            });
        }

        protected override void OnDisable()
        {
            // A failure while releasing the pools is recorded to Crashlytics with its stack trace
            // instead of being thrown out of OnDisable.
            try
            {
                mNoticesOnBattle.free();
                rootNotices.free();
            }
            catch (Exception ex)
            {
                Crashlytics.RecordCustomException("My Custom Exception", string.Empty, ex.StackTrace);
            }
        }

        public GameObject getFreeUIRootObject()
        {
            // Returns the first inactive root, or clones the template under the grid and adds it
            // to the pool; the result is not activated here.
            for (int i = 0; i < rootNotices.Count; i++)
            {
                if (!rootNotices[i].gameObject.activeSelf)
                {
                    return rootNotices[i];
                }
            }

            GameObject g = Instantiate(mRelatedUIObj, mGrid) as GameObject;
            rootNotices.Add(g);
            return g;
        }

        public NewItemNotification getFreeNonUINotice()
        {
            // Same pooling rule as getFreeUIRootObject, but new notices are instantiated without a
            // parent, and notice.show activates them, which marks them as taken.
            for (int i = 0; i < mNoticesOnBattle.Count; i++)
            {
                if (!mNoticesOnBattle[i].gameObject.activeSelf)
                {
                    return mNoticesOnBattle[i];
                }
            }

            NewItemNotification notification = (Instantiate(mNonUINotificationPrefab.gameObject) as GameObject).GetComponent<NewItemNotification>();
            mNoticesOnBattle.Add(notification);
            return notification;
        }
    } 
}
