/*
 * Pauses the game and leads from the artifacts button to the prestige button, then into the reset
 * detail panel and its reset button. Each wait polls a panel's activeSelf once per frame. The
 * final wait ends when the reset detail panel closes, or when the player taps more than one real
 * second after the reset button is highlighted. Completion is recorded only if both the prestige
 * and reset buttons are enabled. Every path then restores time scale, hides the overlay and
 * deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace IdleDefense
{
    class TutGoHome : TutStep
    {
        public TutGoHome(
            int pId,
            TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            Button btnArtifact = mGameScene.btnArtifactsPanel;
            mTutorialScene.focusTo(btnArtifact.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () => {
                mTutorialScene.showArrow(TutorialScene.FocusAlign.BottomLeft, Vector2.zero);
                mTutorialScene.showMessage(Lang.get(205), TutorialScene.FocusAlign.BottomLeft, true);
            });

            ArtifactScene artifactScene = MenuScene.instance.artifactScene;
            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }
            // One extra frame after the artifact panel opens before its prestige button is read.
            yield return null;
            Button presstigeButton = artifactScene.getPrestigeButton();
            if (presstigeButton.enabled)
            {
                mTutorialScene.setFocusTarget(presstigeButton.transform, 1.5f);
                mTutorialScene.showArrow(TutorialScene.FocusAlign.Top, Vector2.zero);
                mTutorialScene.setMessageVisible(false);

                Transform resetDetailPanel = artifactScene.getResetDetailPanel();
                while (!resetDetailPanel.gameObject.activeSelf)
                {
                    yield return null;
                }
                // Same one-frame delay after the reset detail panel opens before the reset button
                // is fetched.
                yield return null;
                Button btnReset = artifactScene.getResetButton();
                if (btnReset.enabled)
                {
                    mTutorialScene.setFocusTarget(btnReset.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Right, Vector2.zero);
                    mTutorialScene.setMessageVisible(false);
                    // Real time is used because timeScale is 0 here, which would freeze scaled
                    // time. For example, with start at 10.0, a tap at 10.6 is ignored and a tap at
                    // 11.2 breaks the loop.
                    float start = Time.realtimeSinceStartup;
                    while (resetDetailPanel.gameObject.activeSelf)
                    {
                        if (mTutorialManager.checkTap() && Time.realtimeSinceStartup > start + 1)
                        {
                            break;
                        }
                        yield return null;
                    }
                    // Reached whether the panel closed or a late tap broke the loop, so both count
                    // as completion.
                    setCompleted(true);
                }
            }

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
