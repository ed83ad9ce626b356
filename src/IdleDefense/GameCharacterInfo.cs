/*
 * Sets up a game character on first init: it adds an animation controller, and it reuses any
 * attack or skill controllers already on the GameObject or adds a default attack controller. It
 * then wires these controllers to the game manager. It also caches the renderers of the view's
 * children so that setZOrder can give the whole character, including its health bar, one sorting
 * order. The collision centre offset is worked out once from the inspector rect. The getters
 * return null until init has run.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;

namespace IdleDefense
{
    public class GameCharacterInfo : MonoBehaviour
    {
        [Header("* Health Bar *")]
        public SpriteRenderer hpFrame;

        public SpriteRenderer hpProgress;

        [Header("* Skill Bar *")]
        public SkillAura skillAura;

        [Header("* Character View *")]
        public MeshRenderer characterView;

        [Header("* Collision Info *")]
        public Rect collisionRect;

        public Rect touchRect;
        public Rect visibleRect;

        [Header("* Fx Positions*")]
        public Vector3 goldPosition;

        public Vector3 stunPosition;
        public Vector3 poisonPosition;
        public Vector3 burnPosition;

        private AnimationController mAnimationController;
        private AttackController mAttackController;
        private SkillController mSkillController;

        /// <summary>
        /// Centre of collisionRect in the rect's own coordinates, set once in init.
        /// </summary>
        private Vector2 mCollisionDeviation;

        private bool isInit;

        /// <summary>
        /// Renderers found on direct children of characterView; stays null when the view has no
        /// children, which setZOrder checks for.
        /// </summary>
        private List<Renderer> mChildRenders;

        public AttackController getAttackController()
        {
            return this.mAttackController;
        }

        public SkillController getSkillController()
        {
            return this.mSkillController;
        }

        public Vector2 getCollisionDeviation()
        {
            return this.mCollisionDeviation;
        }

        public AnimationController getAnimationController()
        {
            return this.mAnimationController;
        }

        /// <summary>
        /// The health bar sprites are optional and skipped when unassigned, but characterView must
        /// be set.
        /// </summary>
        public void setZOrder(int pZOrder)
        {
            if (hpFrame)
            {
                hpFrame.sortingOrder = pZOrder;
            }
            if (hpProgress)
            {
                hpProgress.sortingOrder = pZOrder;
            }
            characterView.sortingOrder = pZOrder;
            if (mChildRenders != null)
            {
                int lCount = mChildRenders.Count;
                for (int i = 0; i < lCount; i++)
                {
                    mChildRenders[i].sortingOrder = pZOrder;
                }
            }
        }

        public void init(GameManager pGameManager)
        {
            // This guard makes repeated calls do nothing, so a second AnimationController or
            // BaseAttackController is never added.
            if (!this.isInit)
            {
                this.isInit = true;
                this.mAnimationController = gameObject.AddComponent<AnimationController>();
                // An attack controller already on the object takes priority; BaseAttackController
                // is only the fallback.
                this.mAttackController = gameObject.GetComponent<AttackController>();
                if (this.mAttackController == null)
                {
                    this.mAttackController = gameObject.AddComponent<BaseAttackController>();
                }

                this.mSkillController = this.gameObject.GetComponent<SkillController>();
                if (this.mSkillController != null)
                {
                    // The skill controller gets the animation controller before that controller's
                    // own init runs further down.
                    this.mSkillController.init(pGameManager, this.mAnimationController);
                    if (skillAura)
                    {
                        // The assigned field acts as a template and is replaced by a hidden
                        // instance under this transform, which the skill controller then shows or
                        // hides.
                        skillAura = UIHelper.instantiate(skillAura, this.transform);
                        UIHelper.setVisible(skillAura, false);
                        this.mSkillController.setSkillAura(skillAura);
                    }
                }

                int lChildCount = characterView.transform.childCount;
                if (lChildCount > 0)
                {
                    mChildRenders = new List<Renderer>();
                    for (int i = 0; i < lChildCount; i++)
                    {
                        // Only direct children are scanned, and a child without a Renderer is
                        // skipped.
                        Renderer lChildRenderer = characterView.transform.GetChild(i).GetComponent<Renderer>();
                        if (lChildRenderer != null)
                        {
                            mChildRenders.Add(lChildRenderer);
                        }
                    }
                }

                // The offset is the rect's centre, for example x=-0.5, y=0, width=1, height=2
                // gives (0, 1).
                this.mCollisionDeviation = new Vector2(
                    this.collisionRect.width * 0.5f + this.collisionRect.x,
                    this.collisionRect.height * 0.5f + this.collisionRect.y);
                // Binds animation to the Spine skeleton on characterView before the attack
                // controller receives the animation controller.
                this.mAnimationController.init(this.characterView.GetComponent<SkeletonAnimation>());
                mAttackController.init(pGameManager, mAnimationController);
            }
        }
    }
}
