/*
 * Describes one power-up: settings from configuration are set once through create, and a stock
 * count is the only child data value. Using a power-up lowers the stock, then either starts a
 * timed effect through PowerUpGroup.onPowerUpUse for types 0 to 2 or raises
 * CollectOfflineGoldEvent for type 3. onInfoChanged lets listeners refresh after stock changes.
 * PowerUpDataParse is the serializable record that PowerUpGroup reads from JSON and passes to
 * create.
 */
namespace IdleDefense
{
	using UnityEngine;
	using System;
	using ralderix;

    public class PowerUpData : DataGroup
    {
        /// <summary>
        /// Members take their values from the PowerUpGroup constants, so they line up with getType;
        /// no member maps to SPEED_UP.
        /// </summary>
        public enum PowerUpType { AUTO_SKILL = PowerUpGroup.AUTO_SKILL, DEAMAGE_ONE_MINUTE = PowerUpGroup.BOOST_DAMAGE, OFFLINE_GOLD = PowerUpGroup.BOOST_GOLD }

        public delegate void OnInfoChangedDelegate();
        public OnInfoChangedDelegate onInfoChanged;
        private int mPowerUpType;
        private int mBonusValue;
        private float mDuration;
        private int mGemPrice;
        private IntegerData mQuantityInStock;

        private Sprite mSprite;

        private string mIconName;

        private int mIdName;

        public PowerUpData(int pId) : base(pId){
            mQuantityInStock = addData(IntegerData.create(0, 0));
        }

        public int getPowerUpType() {
            return mPowerUpType;
        }

        public int getBonusValue(){
            return mBonusValue;
        }

        /// <summary>
        /// mDuration is in minutes: 1.5 gives 90 seconds, and any fraction of a second is
        /// truncated.
        /// </summary>
        public int getSecondsDuration(){
            return (int)(mDuration * 60);
        }

        public string getDescription(){
            return Utils.FormatTimeHMsFull(getSecondsDuration());
        }

        public int getIdName() {
            return mIdName;
        }

        public string getDefaultName()
        {
            switch (mPowerUpType) {
                case 0:
                    return "SPEED UP";
                case 1:
                    return "AUTO SKILL";
                case 2:
                    return "DMG UP";
                case 3:
                    return "GOLD";
            }
            return string.Empty;
        }

        public int getGemPrice(){
            return mGemPrice;
        }

        /// <summary>
        /// A negative quantity removes stock; the total is clamped at zero, then saved before
        /// listeners are told.
        /// </summary>
        public void addToStock(int pQuantity){
            mQuantityInStock.addValue(pQuantity);

            if(mQuantityInStock.getValue() < 0)
                mQuantityInStock.setValue(0);

            save();
            if (onInfoChanged != null)
                onInfoChanged();

        }

        public int getQuantityInStock() {
            return mQuantityInStock.getValue();
        }

        private void init(int pPowerType, int pBonusValue, float pDuration, int pGemPrice, string pIconName, int pIdName){
            mPowerUpType = pPowerType;
            mBonusValue = pBonusValue;
            mDuration = pDuration;
            mGemPrice = pGemPrice;
            mIconName = pIconName;
            mIdName = pIdName;
        }

        /// <summary>
        /// Stock is not checked first, and addToStock clamps it at zero. onInfoChanged fires twice
        /// per call, once inside addToStock and once here. Types outside 0 to 3 only change the
        /// stock.
        /// </summary>
        public void use(int quantity, Transform pSource = null){
            addToStock(-quantity);

            switch (mPowerUpType) {
                case 0:
                case 1:
                case 2:
                    GameData.getInstance().getPowerUpGroup().onPowerUpUse(mPowerUpType, getSecondsDuration(), pSource);
                    break;
                case 3:
                    RGame.getInstance().getEventDispatcher().raise(new CollectOfflineGoldEvent() { offlineGold = getOfflineGold(), bonusWithAds = false });
                    break;
            }
            if (onInfoChanged != null)
                onInfoChanged();
        }

        /// <summary>
        /// Raises the event with the caller's gold amount instead of one computed from the
        /// duration.
        /// </summary>
        public void useOfflineGold(int quantity, NetBigInteger pGold){
            addToStock(-quantity);
            RGame.getInstance().getEventDispatcher().raise(new CollectOfflineGoldEvent() { offlineGold = pGold, bonusWithAds = false });
        }

        internal NetBigInteger getOfflineGold(){
            return LogicGeneral.calcOfflineGold(getSecondsDuration(), -1);
        }

        public int getType(){
            return mPowerUpType;
        }

        /// <summary>
        /// Caches the first non-null sprite lookup; a null result is looked up again on the next
        /// call.
        /// </summary>
        public Sprite getIcon(){
            if (mSprite != null)
                return mSprite;
            
            return mSprite = SpritesCollection.instance.getSprite(mIconName);
        }

        /// <summary>
        /// Only the stock count is child data; the other settings live in plain fields that init
        /// fills.
        /// </summary>
        public static PowerUpData create(int pID, int pPowerType, int pBonusValue, float pDuration, int pGemPrice, string pIconName, int pIdName){
            PowerUpData data = new PowerUpData (pID);
            data.init (pPowerType, pBonusValue, pDuration, pGemPrice, pIconName, pIdName);
            return data;
        }
    }

    [System.Serializable]
    public class PowerUpDataParse
	{
        public PowerUpDataParse() { }

		public int id;
        public int type;
        public int bonusValue;
        public float duration;
        public int price;
        public string iconName;
        public int idName;
	}
}
