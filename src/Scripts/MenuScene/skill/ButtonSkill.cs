/*
 * Drives a HUD skill button for one ally. equipSkill binds a character and its spawn slot, sets
 * the skill icon and registers updateSkillProgress as the skill controller's progress callback. A
 * click triggers the character's manual skill, and setUp must run first to hook that click. The
 * fill amount carries progress: a positive value tints it black, while zero turns it white,
 * refills it and fades the progress transform out. onManagedUpdate, called from outside, shows the
 * slot's spawn cooldown through the same fill while the slot needs a spawn, then resets the fill
 * to 1.
 */
using UnityEngine.UI;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class ButtonSkill : MonoBehaviour
    {
        /// <summary>
        /// Alpha bytes for Color32: 150 is about 59% opacity and 200 about 78%.
        /// </summary>
        private const byte BLACK_OPACITY = 150;
        private const byte WHITE_OPACITY = 200;
        public Button buttonSkill;
        public Image skillProgress;
        public RectTransform progressTransform;
        public Image skillImage;

        public Image overImage;

        private GameManager mGameManager;
        private GameCharacterController mCharacter;
        /// <summary>
        /// A value equal to this one is ignored, so steady progress causes no UI work. It starts at
        /// 0, so a first call with 0 does nothing.
        /// </summary>
        private float mLastFillPercentage;
        private AlliesEquipSlot mAlliesSlot;
        /// <summary>
        /// Set while the slot cooldown drives the fill, so that exactly one reset to full happens
        /// when the cooldown ends.
        /// </summary>
        private bool mUpdateSpawnCoolDown;

        public void setButtonEnabled(bool pEnabled)
        {
            buttonSkill.enabled = pEnabled;
        }

        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;

            buttonSkill.onClick.RemoveAllListeners();
            buttonSkill.onClick.AddListener(this.doSkill);
        }

        public void equipSkill(AlliesEquipSlot pAlliesSlot, GameCharacterController pCharacter)
        {
            mAlliesSlot = pAlliesSlot;
            bool hasSkill = pCharacter != null;
            // The button hides when no character is given, and the overlay is hidden on every
            // equip.
            UIHelper.setVisible(this, hasSkill);
            UIHelper.setVisible(overImage, false);
            if (hasSkill)
            {
                // The icon is reloaded only when the new character's data differs from the current
                // one's.
                bool sameChar = mCharacter != null && mCharacter.getData() == pCharacter.getData();
                mCharacter = pCharacter;
                if (!sameChar)
                {
                    Sprite rSkillIcon = Utils.getSkillIcon(mCharacter.getData());
                    UIHelper.setSprite(this.skillImage, rSkillIcon);
                    UIHelper.setVisible(skillImage, (rSkillIcon != null));
                }
                
                SkillController rSkill = mCharacter.getSkillController();
                if (rSkill != null)
                {
                    rSkill.setSkillProgressUpdate(this.updateSkillProgress);
                }
                // Each equip starts the display at full fill.
                this.updateSkillProgress(1);
            }
            else
            {
                mCharacter = null;
            }
        }

        private void doSkill()
        {
            if (mCharacter != null)
            {
                mCharacter.doSkillManual();
            }
        }

        private void resetUI()
        {
            skillProgress.fillAmount = 0;
            skillImage.gameObject.SetActive(false);
        }

        private void updateSkillProgress(float pFillPercentage)
        {
            // Example: 0.4 gives fill 0.4 in black at alpha 150. 0 gives white at alpha 200 with
            // the fill set to 1 and a 0.5 second fade to transparent.
            if (mLastFillPercentage != pFillPercentage)
            {
                mLastFillPercentage = pFillPercentage;

                skillProgress.fillAmount = mLastFillPercentage;
                bool running = mLastFillPercentage > 0;
                byte alphaTarget = running ? BLACK_OPACITY : WHITE_OPACITY;

                if (skillProgress.color.a != alphaTarget)
                {
                    byte value = (byte)(running ? 0 : 255);
                    skillProgress.color = new Color32(value, value, value, alphaTarget);
                    if (!running)
                    {
                        skillProgress.fillAmount = 1;
                        // Any running tween on the transform is cancelled first, so fades don't
                        // overlap.
                        LeanTween.cancel(progressTransform);
                        LeanTween.alpha(progressTransform, 0, 0.5f);
                    }
                }
            }
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mAlliesSlot != null && mAlliesSlot.needSpawn())
            {
                // Once shown here, the overlay is hidden again only by equipSkill.
                UIHelper.setVisible(overImage, true);
                // Example: a cooldown progress of 0.25 gives a fill of 0.75.
                updateSkillProgress(1f - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
            }
            else if (mUpdateSpawnCoolDown)
            {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1f);
            }
        }
    }
}
