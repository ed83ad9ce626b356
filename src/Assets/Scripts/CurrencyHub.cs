/*
 * Displays the current amount of one currency (gold, gem or rune) with its icon and text color,
 * and redraws whenever that currency's change event is dispatched. A create method sets the type.
 * OnEnable and OnDisable subscribe and unsubscribe only the listener for that type, so the type
 * has to be set before the object is enabled for change events to reach it. Every redraw goes
 * through refresh, which can merge bursts of changes behind a delay.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CurrencyHub : MonoBehaviour
    {
        //currency: 0 gold: 1 gem: 2 rune
        private int mCurrencyType = -1;

        public Image currencyIcon;

        public Text currencyText;

        /// <summary>
        /// Seconds to wait before redrawing; zero or less makes refresh redraw immediately.
        /// </summary>
        private float mDelayUpdate;

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        private void OnEnable()
        {
            if (mCurrencyType == -1)
            {
                return;
            }

            if (mCurrencyType == 0)
            {
                mRGame.getEventDispatcher().addListener<GoldChangeEvent>(onGoldChange);
            }
            if (mCurrencyType == 1)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChange);
            }
            if (mCurrencyType == 2)
            {
                mRGame.getEventDispatcher().addListener<RuneChangeEvent>(onRuneChange);
            }

            // Redraws on enable so the text catches any change that happened while the object was
            // disabled and unsubscribed.
            refresh();
        }

        private void OnDisable()
        {
            if (mCurrencyType == 0)
            {
                mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(onGoldChange);
            }
            if (mCurrencyType == 1)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChange);
            }
            if (mCurrencyType == 2)
            {
                mRGame.getEventDispatcher().removeListener<RuneChangeEvent>(onRuneChange);
            }
        }

        public void createGold()
        {
            create(0, SpritesCollection.instance.getCachedSprites("iconGold"), Utils.hexToColor("FFB800FF"));
        }

        public void createGem()
        {
            create(1, SpritesCollection.instance.getCachedSprites("iconGem"), Utils.hexToColor("E880FFFF"));
        }

        public void createRune()
        {
            create(2, SpritesCollection.instance.getCachedSprites("iconFood"), Utils.hexToColor("67E8FBFF"));
        }

        /// <summary>
        /// Sets the visuals and the type, then redraws; it attaches no listener itself.
        /// </summary>
        private void create(int pCurrencyType, Sprite pIcon, Color pTextColor)
        {
            currencyIcon.setSprite(pIcon);
            currencyIcon.SetNativeSize();
            currencyText.color = pTextColor;
            mCurrencyType = pCurrencyType;

            refresh();
        }

        private void onGoldChange(GoldChangeEvent pEvent)
        {
            refresh();
        }

        private void onGemChange(GemChangeEvent pEvent)
        {
            refresh();
        }

        private void onRuneChange(RuneChangeEvent pEvent)
        {
            refresh();
        }

        /// <summary>
        /// With a delay, each call cancels the pending update and reschedules it, so only the last
        /// change in a burst redraws. With a 0.5 s delay and three changes 0.1 s apart, one update
        /// runs 0.5 s after the third. Invoke finds the method by its name string, so renaming
        /// updateInfo breaks this.
        /// </summary>
        public void refresh()
        {
            if (mDelayUpdate > 0)
            {
                CancelInvoke("updateInfo");
                Invoke("updateInfo", mDelayUpdate);
            }
            else
            {
                updateInfo();
            }
        }

        private void updateInfo()
        {
            string currency = string.Empty;
            var currencyGroup = GameData.getInstance().getCurrencyGroup();
            var isCurrency = true;

            if (mCurrencyType == 0)
            {
                currency = currencyGroup.getCurrentGold();
            }
            else if (mCurrencyType == 1)
            {
                currency = currencyGroup.getCurrentGem();
                isCurrency = false;
            }
            else if (mCurrencyType == 2)
            {
                currency = currencyGroup.getCurrentRune().ToString();
            }

            // Gold and rune go through formatUnit with 3, while gems are shown exactly as
            // returned.
            currencyText.setText(isCurrency ? LogicGeneral.formatUnit(currency, 3) : currency);
        }

        public void setDelayUpdate(float pDelayUpdate)
        {
            mDelayUpdate = pDelayUpdate;
        }
    }
}
