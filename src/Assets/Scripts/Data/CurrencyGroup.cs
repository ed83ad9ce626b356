/*
 * Tracks gold, gem and rune balances. Gold and gems live in memory as NetBigInteger and are
 * mirrored as decimal strings in StringData entries. Each change rewrites and saves the string,
 * then raises a change event. load and resetData rebuild the in-memory values from those strings.
 * Runes are kept directly in a NumberData entry.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense{
	public class CurrencyGroup : DataGroup {
        private const int ID_GOLD = 0;
        private const int ID_GEM = 1;
        private const int ID_RUNE = 2;

        private StringData mCurrentGold;
        private StringData mCurrentGem;
        private NumberData mCurrentRune;

        private NetBigInteger mGoldValue;
        private NetBigInteger mGemValue;

        public CurrencyGroup(int pId): base(pId){
			mCurrentGold = addData<StringData> (StringData.create (ID_GOLD, "0"));
			mCurrentGem = addData<StringData> (StringData.create (ID_GEM, "0"));
			mCurrentRune = addData<NumberData> (NumberData.create (ID_RUNE));
            this.mGoldValue = NetBigInteger.create(0);
            this.mGemValue = NetBigInteger.create(0);
        }

		public string getCurrentGold(){
			return mCurrentGold.getValue ();
		}

		public string getCurrentGem(){
			return mCurrentGem.getValue ();
		}

		/// <summary>
		/// A zero amount is ignored. Negative amounts lower the balance, and only positive amounts
		/// count toward the gold achievement.
		/// </summary>
		public void addGold(NetBigInteger pGold){
			if (pGold.CompareTo (NetBigInteger.Zero) != 0) {
				mGoldValue = mGoldValue.Add (pGold);
				onGoldChange ();
                if (pGold.CompareTo(NetBigInteger.Zero) > 0)
                {
                    GameData.getInstance().getObjectiveGroup().addAchievementGoldCount(pGold);
                }
			}
		}

		public void addGem(NetBigInteger pGem){
			if (pGem.CompareTo (NetBigInteger.Zero) != 0) {
				mGemValue = mGemValue.Add (pGem);
				onGemChange ();
			}
		}

		public bool canPayGold(NetBigInteger pGold){
			return mGoldValue.CompareTo (pGold) >= 0;
		}

		public bool canPayGem(NetBigInteger pGem){
			return mGemValue.CompareTo (pGem) >= 0;
		}

		/// <summary>
		/// Returns true without changing anything for zero, and false when the balance is short.
		/// </summary>
		public bool payGold(NetBigInteger pGold){
			if (canPayGold (pGold)) {
				if (pGold.CompareTo (NetBigInteger.Zero) != 0) {
					mGoldValue = mGoldValue.Subtract (pGold);
					onGoldChange ();
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Types 0, 1 and 2 match the gold, gem and rune ids; any other type is ignored.
        /// </summary>
        public void add(int type, int quantity)
        {
            switch (type)
            {
                case 0:
                    addGold(NetBigInteger.create(quantity));
                    break;
                case 1:
                    addGem(NetBigInteger.create(quantity));
                    break;
                case 2:
                    addRune(quantity);
                    break;
				default:
					break;
            }
        }

		/// <summary>
		/// Zero returns true before the balance is checked.
		/// </summary>
		public bool payGem(NetBigInteger pGem){
			if (pGem.CompareTo (NetBigInteger.Zero) != 0) {
				if (mGemValue.CompareTo (pGem) >= 0) {
					mGemValue = mGemValue.Subtract (pGem);
					onGemChange ();
					return true;
				} else {
					Debug.Log ("Not enough money!");
					return false;
				}
			}
			return true;
		}

		public long getCurrentRune(){
			return mCurrentRune.getValue ();
		}

		/// <summary>
		/// payRune passes a negative amount here to spend runes.
		/// </summary>
		public void addRune(long pRune){
			mCurrentRune.addValue (pRune);
			mCurrentRune.save ();
			onRuneChanged ();
		}

		public bool payRune(long pRune){
			if (pRune != 0) {
				if (getCurrentRune () >= pRune) {
					addRune (-pRune);
					return true;
				} else {
					Debug.Log ("Not enough money!");
					return false;
				}
			}
			return true;
		}

		public override void load (){
			base.load ();
            updateValues();
		}

		public override void resetData(){
			base.resetData ();
            updateValues();
		}

        private void onGoldChange()
        {
            mCurrentGold.setValue(this.mGoldValue.ToString());
            mCurrentGold.save();
            RGame.getInstance().getEventDispatcher().raise(new GoldChangeEvent(this.getCurrentGold()));
        }

        private void onGemChange()
        {
            mCurrentGem.setValue(this.mGemValue.ToString());
            mCurrentGem.save();
            RGame.getInstance().getEventDispatcher().raise(new GemChangeEvent(this.getCurrentGem()));
        }

        private void onRuneChanged()
        {
            RGame.getInstance().getEventDispatcher().raise(new RuneChangeEvent(this.getCurrentRune().ToString()));
        }

        /// <summary>
        /// Parses the stored decimal strings back into big integers.
        /// </summary>
        private void updateValues()
        {
            this.mGoldValue = new NetBigInteger(getCurrentGold());
            this.mGemValue = new NetBigInteger(getCurrentGem());
        }

		/// <summary>
		/// Only gold is cleared; gems and runes keep their values.
		/// </summary>
		public void prestige(){
			this.mGoldValue = NetBigInteger.Zero;
			onGoldChange ();
		}
	}
}
