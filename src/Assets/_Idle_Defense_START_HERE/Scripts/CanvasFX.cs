/*
 * A singleton that persists across scene loads and plays canvas particle effects plus a loading
 * overlay. Each static play method forwards to the one instance, moves this object to the end of
 * its parent's children so it draws after its siblings, positions and plays a preassigned
 * CustomParticleFX, and returns it so callers can stop it later. Gold and gem effects can carry a
 * "+amount" label that is parented to the particle, animated by animateText, and hidden by the
 * particle's autoDeactive callback. Each effect kind has a single particle object, so playing it
 * again reuses that object.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class CanvasFX : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake. The static methods dereference it, so they need that Awake to
        /// have run.
        /// </summary>
        static CanvasFX mInstance;
        [SerializeField]
        private CustomParticleFX mGemParticle;
        [SerializeField]
        private CustomParticleFX mGoldParticle;
        [SerializeField]
        private CustomParticleFX mStarParticle;
        [SerializeField]
        private CustomParticleFX mUpgradeParticle;
        [SerializeField]
        private CustomParticleFX mGemParticleMinimal;
        [SerializeField]
        private CustomParticleFX mGoldParticleMinimal;
        [SerializeField]
        private CustomParticleFX mRuneParticleMinimal;
        [SerializeField]
        private CustomParticleFX mStarParticleMinimal;
        [SerializeField]
        private RectTransform mProcessingLayer;
        [SerializeField]
        private AnimationCurve mTextAnimCurve;
        [SerializeField]
        private Text mTxtGold;
        [SerializeField]
        private Text mTxtMinimalGold;
        [SerializeField]
        private Text mTxtGem;
        /// <summary>
        /// Ids of running label tweens. The list is shared by every label, so animateText cancels
        /// all of them.
        /// </summary>
        private List<int> mTweenIds = new List<int>();

        /// <summary>
        /// The first instance is kept alive across scene loads; any later copy destroys its own
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else if (mInstance != null)
            {
                Destroy(this.gameObject);
            }
        }

        public static CustomParticleFX playGoldFX(Vector3 position, string pGold = "")
        {
            return mInstance.goldFX(position, pGold);
        }

        private CustomParticleFX goldFX(Vector3 position, string pGold = "")
        {
            // Using childCount as the index moves this object to the end of its parent's children,
            // so the effect is drawn over its siblings.
            transform.SetSiblingIndex(transform.parent.childCount);
            mGoldParticle.setPosition(position);
            mGoldParticle.play();
            // When the particle deactivates, the callback hides the gold label as well.
            mGoldParticle.autoDeactive(0, () => { mTxtGold.SetActive(false); });

            // The label is parented to the particle and centered on it, so it appears where the
            // effect plays.
            mTxtGold.transform.SetParent(mGoldParticle.transform);
            mTxtGold.transform.localPosition = Vector3.zero;
            // With an empty amount no label is set or animated.
            if (!string.IsNullOrEmpty(pGold))
            {
                mTxtGold.SetActive(true);
                pGold = "+" + pGold;
                mTxtGold.text = pGold;
                animateText(mTxtGold);
            }
            return mGoldParticle;
        }

        public static CustomParticleFX playGemFX(Vector3 position, string pGem = "")
        {
            return mInstance.gemFX(position, pGem);
        }

        private CustomParticleFX gemFX(Vector3 position, string pGem = "")
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mGemParticle.setPosition(position);
            mGemParticle.play();
            mGemParticle.autoDeactive(0, () => { mTxtGem.SetActive(false);});

            mTxtGem.transform.SetParent(mGemParticle.transform);
            mTxtGem.transform.localPosition = Vector3.zero;
            if (!string.IsNullOrEmpty(pGem))
            {
                mTxtGem.SetActive(true);
                pGem = "+" + pGem;
                mTxtGem.text = pGem;
                animateText(mTxtGem);
            }
            return mGemParticle;
        }

        public static CustomParticleFX playStarFX(Vector3 position)
        {
            return mInstance.starFX(position);
        }

        private CustomParticleFX starFX(Vector3 position)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mStarParticle.setPosition(position);
            mStarParticle.play();
            mStarParticle.autoDeactive();
            return mStarParticle;
        }

        public static CustomParticleFX playGoldMinimalFX(Vector3 position, string pGold = "")
        {
            return mInstance.goldMinimalFX(position, pGold);
        }

        private CustomParticleFX goldMinimalFX(Vector3 position, string pGold = "")
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mGoldParticleMinimal.setPosition(position);
            mGoldParticleMinimal.play();
            mGoldParticleMinimal.autoDeactive(0, () => { mTxtMinimalGold.SetActive(false); });

            mTxtMinimalGold.transform.SetParent(mGoldParticleMinimal.transform);
            mTxtMinimalGold.transform.localPosition = Vector3.zero;
            if (!string.IsNullOrEmpty(pGold))
            {
                mTxtMinimalGold.SetActive(true);
                pGold = "+" + pGold;
                mTxtMinimalGold.text = pGold;
                animateText(mTxtMinimalGold);
            }
            return mGoldParticleMinimal;
        }

        public static CustomParticleFX playGemMinimalFX(Vector3 position)
        {
            return mInstance.gemMinimalFX(position);
        }

        private CustomParticleFX gemMinimalFX(Vector3 position)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mGemParticleMinimal.setPosition(position);
            mGemParticleMinimal.play();
            mGemParticleMinimal.autoDeactive();
            return mGemParticleMinimal;
        }

        public static CustomParticleFX playStarMinimalFX(Vector3 position)
        {
            return mInstance.starMinimalFX(position);
        }

        private CustomParticleFX starMinimalFX(Vector3 position)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mStarParticleMinimal.setPosition(position);
            mStarParticleMinimal.play();
            mStarParticleMinimal.autoDeactive();
            return mStarParticleMinimal;
        }

        public static CustomParticleFX playRuneMinimalFX(Vector3 position)
        {
            return mInstance.runeMinimalFX(position);
        }

        private CustomParticleFX runeMinimalFX(Vector3 position)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mRuneParticleMinimal.setPosition(position);
            mRuneParticleMinimal.play();
            mRuneParticleMinimal.autoDeactive();
            return mRuneParticleMinimal;
        }

        public static void showLoadingLayer(bool pValue)
        {
            mInstance.loadingLayer(pValue);
        }

        private void loadingLayer(bool pValue)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            // The object is moved to the end here too, so the overlay covers its siblings while
            // shown.
            mProcessingLayer.SetActive(pValue);
        }

        private CustomParticleFX upgradeFX(Vector3 pPosition)
        {
            transform.SetSiblingIndex(transform.parent.childCount);
            mUpgradeParticle.setPosition(pPosition);
            mUpgradeParticle.play();
            mUpgradeParticle.autoDeactive();
            return mUpgradeParticle;
        }

        public static CustomParticleFX playUpgradeFX(Vector3 pPosition)
        {
            return mInstance.upgradeFX(pPosition);
        }

        /// <summary>
        /// Cancels every earlier label tween, gold or gem, then resets alpha to 1 and bubbles the
        /// text. Over 0.5 s it rises by up to 100 units shaped by mTextAnimCurve; a curve value of
        /// 0.5 puts it at defaultY + 50. After a 1 s delay its alpha fades from 1 to 0 over 1 s.
        /// </summary>
        private void animateText(Text pText)
        {
            foreach (var id  in mTweenIds)
            {
                LeanTween.cancel(id);
            }
            Color tempColor = pText.color;
            tempColor.a = 1;
            pText.color = tempColor;
            RectTransform rect = pText.GetComponent<RectTransform>();
            float defaultY = rect.anchoredPosition.y;
            FXController.Bubble(pText.transform, 0.5f, null);
            int id1 = LeanTween.value(0, 1, 0.5f).setOnUpdate((float val) =>
            {
                float percent = mTextAnimCurve.Evaluate(val);
                rect.SetY(defaultY + 100 * percent);
            }).id;
            mTweenIds.Add(id1);

            int id2 = LeanTween.value(1, 0, 1).setDelay(1).setOnUpdate((float val) =>
            {
                // tempColor is captured by the lambda, so the fade changes only alpha and keeps
                // the colour the text had when animation started.
                tempColor.a = val;
                pText.color = tempColor;
            }).id;
            mTweenIds.Add(id2);
        }
    }
}
