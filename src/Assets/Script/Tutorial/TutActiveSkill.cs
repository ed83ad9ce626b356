/*
 * A tutorial step that waits until the first alive troop's active skill can be cast while at least
 * one enemy is alive. It then pauses the game, focuses on the first upgrade-allies button and
 * shows message 197. When onSkillActive is called, time resumes for 1.25 seconds, then pauses
 * again for message 198, and a tap finishes the step and restores time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
namespace IdleDefense
{
    class TutActiveSkill : TutStep
    {
        /// <summary>
        /// mDelay -2 means no countdown is running, and a positive value counts down. A value in
        /// (-1, 0] means the final message is showing and the step is waiting for a tap.
        /// </summary>
        float mDelay;
        public TutActiveSkill(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }
        public override void activate()
        {
            base.activate();
            mDelay = -2;
            getTutorialManager().getTutorialScene().setSceneVisible(true)
            .hideAll()
            .setBlockInput(true);
        }
        public override void onManagedUpdate(float pSecondsElapsed)
        {
            if (getCurrentState() == State.ACTIVATED)
            {
                PoolsManager poolsManager = getTutorialManager().getGameManager().getPoolsManager();
                List<GameCharacterController> aliveTroops = poolsManager.getAliveTroops();
                List<GameCharacterController> aliveEnemies = poolsManager.getAliveEnemies();
                // Only the first alive troop's active skill is checked, and only while some enemy
                // is alive.
                if (aliveTroops.Count > 0 && aliveEnemies.Count > 0)
                {
                    GameCharacterController lTroop = aliveTroops[0];
                    GameCharacterController lEnemy = aliveEnemies[0];
                    SkillBehavior lFirstSkill = lTroop.getSkillController().getActiveSkill();
                    if (lFirstSkill != null && lFirstSkill.canCastSkill())
                    {
                        trigger();
                    }
                }
            }
            else if (getCurrentState() == State.TRIGGER)
            {
                if (mDelay > -1)
                {
                    if (mDelay > 0)
                    {
                        mDelay -= pSecondsElapsed;
                        // Example: starting at 1.25 with 0.5-second frames, mDelay goes 0.75,
                        // 0.25, -0.25. At -0.25 time stops and message 198 shows, and from the
                        // next frame a mouse press completes the step.
                        if (mDelay <= 0)
                        {
                            Time.timeScale = 0;
                            getTutorialManager().getTutorialScene()
                            .showMessage(Lang.get(198), new Vector2(0, -309), false);
                        }
                    }
                    else if (Input.GetMouseButtonDown(0))
                    {
                        setCompleted(true);
                        deactivate();
                    }
                }
            }
        }
        public override void process()
        {
            Time.timeScale = 0;
            mDelay = -2;
            TutorialScene lTutScene = getTutorialManager().getTutorialScene();
            Vector3 lTargetPosition = getTutorialManager().getGameManager().getGameScene().mUpgradeAlliesButtons[0].transform.position;
            // The focus sits 0.8 units above the button and shrinks from 3000 to 300 over 0.5
            // seconds before the arrow and message appear.
            Vector2 lFocusTargetPosition = lTargetPosition + new Vector3(0, 0.8f, 0);
            lTutScene.hideAll()
            .focusTo(lFocusTargetPosition, new Vector2(3000, 3000), new Vector2(300, 300), 0.5f, () =>
            {
                lTutScene.showArrow(TutorialScene.FocusAlign.Top);
                lTutScene.showMessage(Lang.get(197),
                new Vector2(0, 265), true);
            });
        }
        public override void deactivate()
        {
            Time.timeScale = 1;
            getTutorialManager().getTutorialScene().setSceneVisible(false);
            base.deactivate();
        }
        public void onSkillActive()
        {
            Time.timeScale = 1;
            mDelay = 1.25f;
            getTutorialManager().getTutorialScene()
            .hideAll()
            .setBlockInput(true);
        }

    }
}
