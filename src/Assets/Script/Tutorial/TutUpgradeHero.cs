/*
 * A step that, while in WAIT, polls every frame for the nearest hero that can be upgraded and
 * triggers once one exists. process then pauses the game, puts that slot into its upgrade state
 * and focuses a point one unit below it. deactivate restores the time scale, hides the tutorial
 * scene and marks the step completed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace IdleDefense
{
    class TutUpgradeHero : TutStep
    {
        AlliesSlot mUpgradeButton;
        public TutUpgradeHero(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }
        public override void process()
        {
            Time.timeScale = 0;
            TutorialScene lTutScene = getTutorialManager().getTutorialScene();
            // process depends on onManagedUpdate having already stored a non-null slot in
            // mUpgradeButton.
            mUpgradeButton.switchToUpgradeState();
            Vector3 lButtonPosition = mUpgradeButton.transform.position;
            Vector3 lFocusTargetPosition = lButtonPosition - new Vector3(0, 1, 0);
            lTutScene.setSceneVisible(true)
            .hideAll()
            .setBlockInput(true)
            .focusTo(lFocusTargetPosition, new Vector2(3000, 3000), new Vector2(300, 300), 0.5f, () =>
            {
                lTutScene.pointTo(mUpgradeButton.transform.position - new Vector3(0, 1, 0), new Vector2(300, 300));
                // Input stays blocked during the 0.5-second focus animation and is released only
                // when the arrow and message appear.
                lTutScene.setBlockInput(false);
                lTutScene.showArrow(TutorialScene.FocusAlign.Top);
                lTutScene.showMessage(Lang.get(199),
                        TutorialScene.FocusAlign.Top);
            });
        }
        public override void deactivate()
        {
            Time.timeScale = 1;
            getTutorialManager().getTutorialScene().setSceneVisible(false);
            setCompleted(true);
            base.deactivate();
        }
        public override void onManagedUpdate(float pSecondsElapsed)
        {
            State lCurrentState = getCurrentState();
            if (lCurrentState == State.WAIT)
            {
                mUpgradeButton = getTutorialManager().getGameManager().getGameScene().getNearestHeroCanUpgrade();
                bool lTrigger = mUpgradeButton != null;
                if (lTrigger)
                {
                    trigger();
                }
            }
        }
    }
}
