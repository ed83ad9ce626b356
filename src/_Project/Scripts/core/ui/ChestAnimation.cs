/*
 * Drives one chest's Spine animations on a UI SkeletonGraphic, a world SkeletonAnimation, or both,
 * and applies every call to whichever is assigned. setType picks the skin for the chest type.
 * openChest and contChest play an opening animation whose callback switches to the idle-opened
 * animation and then runs the caller's action, and close returns to the idle-closed pose. When
 * both skeletons are assigned, the caller's action runs once for each.
 */
using System;
using ralderix;
using Spine;
using Spine.Unity;
using UnityEngine;
using TrackEntry = Spine.TrackEntry;

namespace IdleDefense
{
    [Serializable]
    public class ChestAnimation
    {
        /// <summary>
        /// The enum order gives the int ids used by setType(int): Wooden 0, Silver 1, Golden 2.
        /// </summary>
        public enum ChestType
        {
            Wooden, Silver, Golden
        }

        [Header("Chest animation")]
        public ChestType type;
        public SkeletonGraphic chestAnimation;
        public SkeletonAnimation chestAnimation2;

        /// <summary>
        /// Skin names applied in setType for each chest type; the SpineSkin attribute lets the
        /// editor pick them from the skeleton data.
        /// </summary>
        [SpineSkin]
        public string woodenSkin = "1";

        [SpineSkin]
        public string silverSkin = "2";

        [SpineSkin]
        public string goldenSkin = "3";
        
        
        /// <summary>
        /// Animation names chosen in the editor: openChest and contChest start mOpenStart or
        /// mOpenCont and switch to mIdleOpened in their callbacks, while close uses mIdleClose.
        /// </summary>
        [SpineAnimation] public string mIdleOpened = "idleOpened";

        [SpineAnimation] public string mIdleClose = "idleClose";

        [SpineAnimation] public string mIdleStand = "idleStand";

        [SpineAnimation] public string mOpenCont = "openCont";

        [SpineAnimation] public string mOpenStart = "openStart";
     

        public void setType(ChestType type)
        {
            setType((int)type);
        }

        /// <summary>
        /// onOpened may be null; when set, it runs inside each play callback after idleOpened has
        /// been started.
        /// </summary>
        public void openChest(Action onOpened)
        {
            if (chestAnimation != null)
            {
                chestAnimation.play(mOpenStart, false, null, delegate(TrackEntry trackEntry)
                {
                    chestAnimation.play(mIdleOpened);
                    if (onOpened != null)
                    {
                        onOpened();
                    }
                });
            }
            
            if (chestAnimation2 != null)
            {
                chestAnimation2.play(mOpenStart, false, null, delegate(TrackEntry trackEntry)
                {
                    chestAnimation2.play(mIdleOpened);
                    if (onOpened != null)
                    {
                        onOpened();
                    }
                });
            }
        }

        /// <summary>
        /// Same flow as openChest but starts with mOpenCont, and onFinished follows the same null
        /// and per-skeleton rules.
        /// </summary>
        public void contChest(Action onFinished)
        {
            if (chestAnimation != null)
            {
                chestAnimation.play(mOpenCont, false, null, delegate(TrackEntry trackEntry)
                {
                    chestAnimation.play(mIdleOpened);
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                });
            }
            
            if (chestAnimation2 != null)
            {
                chestAnimation2.play(mOpenCont, false, null, delegate(TrackEntry trackEntry)
                {
                    chestAnimation2.play(mIdleOpened);
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                });
            }
        }

        public void close()
        {
            if (chestAnimation != null)
            {
                chestAnimation.play(mIdleClose);
            }
            
            if (chestAnimation2 != null)
            {
                chestAnimation2.play(mIdleClose);
            }
        }

        /// <summary>
        /// Returns without changing type when the SkeletonGraphic exists but has no skeleton yet,
        /// so a call made that early is lost. Ids outside 0 to 2 still set type but match no case,
        /// leaving the current skin in place.
        /// </summary>
        public void setType(int id)
        {
            if (chestAnimation != null && chestAnimation.Skeleton == null)
            {
                return;
            }
            
            type = (ChestType)id;

            if (chestAnimation != null)
            {
                switch (type)
                {
                    case ChestType.Wooden:
                        chestAnimation.Skeleton.SetSkin(woodenSkin);
                        break;
                    case ChestType.Silver:
                        chestAnimation.Skeleton.SetSkin(silverSkin);
                        break;
                    case ChestType.Golden:
                        chestAnimation.Skeleton.SetSkin(goldenSkin);
                        break;
                }
            }
            if (chestAnimation2 != null)
            {
                switch (type)
                {
                    case ChestType.Wooden:
                        chestAnimation2.Skeleton.SetSkin(woodenSkin);
                        break;
                    case ChestType.Silver:
                        chestAnimation2.Skeleton.SetSkin(silverSkin);
                        break;
                    case ChestType.Golden:
                        chestAnimation2.Skeleton.SetSkin(goldenSkin);
                        break;
                }
            }
        }
    }
}
