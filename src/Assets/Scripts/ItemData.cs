/*
 * Defines item data as a persisted data group with a buff set, base power, info id and power
 * distribution. It also holds an unpersisted "real" power and buff derived from them. Changes to
 * base data go through setRealData(0, null), which clears the derived pair. ItemData rebuilds that
 * pair in updateRealAtt whenever the allies' artifact bonus changes or nothing is cached. Stars,
 * info text and fillTo read the real values and fall back to the base ones.
 */
using UnityEngine;

namespace IdleDefense
{
    public class ItemBonus : BonusData
    {
        public ItemBonus()
        {

        }

        public static ItemBonus create(int pId, int pStart, float pStep, int pValuePerStep, int pMaximum, string pType, int pTextID)
        {
            ItemBonus tBonus = new ItemBonus();
            tBonus.init(pId, pStart, pStep, pValuePerStep, pMaximum, pTextID);
            // Only types "B" and "X" mark the bonus as added to the base value.
            tBonus.setAddToBase(pType == "B" || pType == "X");
            return tBonus;
        }
    }

	public abstract class BaseItemData : ralderix.DataGroup {
		private const int ID_BUFF = 0;
		private const int ID_POWER = 1;
		private const int ID_INFO_ID = 2;
		private const int ID_POWER_DISTRIBUTION = 3;
		
		private BuffData mBuff;
		private ralderix.NumberData mPower;
		private ralderix.IntegerData mInfoId; // id of info
		private ralderix.LongArrayString mPowerDistribution; // powerDistribution of this item, for combine, there are other values
		
		protected BuffData mRealBuffData;
		/// <summary>
		/// Never persisted; buffPower sets it and setRealData(0, null) clears it.
		/// </summary>
		private long mRealPower; // real power is only for information, not for upgrade!
		
		public abstract string getName();
        
		public abstract string getInfo();
    
        public abstract Sprite getIcon();

		public abstract int getStars();

		public abstract void updateRealAtt(bool pForce = false);

		public BaseItemData(int pId) : base(pId) {
			mBuff = addData<BuffData>(new BuffData(ID_BUFF));
			mPower = addData<ralderix.NumberData>(ralderix.NumberData.create(ID_POWER));
			mInfoId = addData<ralderix.IntegerData>(ralderix.IntegerData.create(ID_INFO_ID));
			mPowerDistribution = addData<ralderix.LongArrayString>(ralderix.LongArrayString.create(ID_POWER_DISTRIBUTION, 0L));
		}

		public long getBasePower() {
			return mPower.getValue();
		}
		
		public long getRealPower() {
			// Returns the larger of the derived and base power, so a cleared real power of 0 falls
			// back to the base.
			return (mRealPower > mPower.getValue()) ? mRealPower : mPower.getValue();
		}

		public string getRarity() {
			return "unknown";
		}
		
		protected BuffData getBaseBuffData() {
		    return mBuff;
		}
		
		public BaseItemData setInfoId(int pInfoId){
			mInfoId.setValue(pInfoId);
			return this;
		}
		
		public int getInfoId() {
			return mInfoId.getValue();
		}
		
		public BaseItemData setBasePower(long pRune) {
			mPower.setValue(pRune);
			return this;
		}
		
		/// <summary>
		/// Copies every persisted field from another item and saves, then drops the derived data,
		/// which would otherwise describe the old item.
		/// </summary>
		public void replace(BaseItemData pItemData) {
		    mBuff.resetAllAtt();
		    mBuff.copyAllAttributes(pItemData.getBaseBuffData());
			mPower.setValue(pItemData.getBasePower());
			mInfoId.setValue(pItemData.getInfoId());
			mPowerDistribution.copy(pItemData.getPowerDistribution());
			save();
			setRealData(0, null);
		}
		
		public bool hasBuffEffect(){
			return getRealBuffData().hasBuffEffect();
		}
		
		public BaseItemData setAttribute(int pId, long pValue) {
		    getBaseBuffData().setAttribute(pId, pValue);
		    setRealData(0, null);
			return this;
		}
		
		// for stat use
		protected BaseItemData setRealData(long pPower, BuffData pBuffData){
			mRealPower = pPower;
			mRealBuffData = pBuffData;
			return this;
		}

		protected BuffData getRealBuffData() {
			// Falls back to the persisted buff until buffPower has set a derived one.
			return (mRealBuffData != null) ? mRealBuffData : mBuff;
		}

		public ralderix.LongArrayString getPowerDistribution() {
			return mPowerDistribution;
		}

		public BaseItemData resetAllAtt() {
			getBaseBuffData().resetAllAtt();
			setRealData(0, null);
			return this;
		}
		
		public BaseItemData fillTo(BuffData pBuffData) {
		    pBuffData.addAllAttributes(getRealBuffData());
			return this;
		}
		
		// for prestige
		public void prestige(){
			resetAllAtt();
			setBasePower(0);
			setInfoId(-1);
		}
	}
	
	public class ItemData : BaseItemData {
		public enum PowerDistribution { MAIN } // the index in getPowerDistribution()

	    private ItemAtt mInfo;
	    
	    private long mLastArtifactBuff;

	    public ItemData(int pId) : base(pId) {
		}
		
		public override Sprite getIcon(){
			return getInfoData().getIcon();
		}
		
		public override string getInfo() {
			updateRealAtt(false);
			return GameData.getInstance().getItemInfo(getRealBuffData());
		}
		
		public override string getName() {
			return getInfoData().getName();
		}
		
		/// <summary>
		/// Returns the first star count i from 1 to 25 for which the real power is at most 50 × (4
		/// + 2^i). The limits are 300, 400 and 600 for i = 1, 2 and 3, so power 500 gives 3 stars;
		/// anything above the i = 25 limit also gives 25.
		/// </summary>
		public override int getStars() {
            updateRealAtt(false);
            long tPower = getRealPower();

            int tMaxStarsConfig = 25;
            for(int i = 1; i <= tMaxStarsConfig; i++){
                if(tPower <= 50f * (4f + ralderix.MathUtils.pow(2f, (float)i))){
                    return i;
                }
            }
            return tMaxStarsConfig;
		}
		
		public int getItemType() {
			ItemAtt tInfo = getInfoData();
			return tInfo != null ? getInfoData().itemType : -1;
		}
		
		public ItemAtt getInfoData() {
		    // The cached info is fetched again whenever the item's info id has changed since the
		    // last lookup.
		    if(mInfo == null || mInfo.id != getInfoId()){
		        mInfo = GameData.getInstance().getItemAtt(getInfoId());
		    }
			return mInfo;
		}
		
		private void buffPower(long pPerentage){
			BuffData tBuffData = getBaseBuffData();
			// Real data starts as a copy of the base values, so with no positive bonus, missing
			// info, or a null new item, the item reports its base power and buff.
			setRealData(getBasePower(), tBuffData);

			if(pPerentage > 0){
				ItemAtt tInfo = getInfoData();
				if (tInfo != null) {
					// The boosted power goes to LogicGeneral.createNewItem with the same info and
					// power distribution, and only that new item's buff attributes are kept.
					long tBuffPower = (long)LogicGeneral.calcBonusValue(getBasePower(), pPerentage, true);
					
					ItemData tNewItem = LogicGeneral.createNewItem(tInfo, tBuffPower, getPowerDistribution());

					if(tNewItem != null){
						tBuffData = tNewItem.getBaseBuffData();
						setRealData(tBuffPower, tBuffData);
					}
				}
			}
		}
		
		public override void updateRealAtt(bool pForce = false) {
			long tArtifactBuff = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute(14);
			// After buffPower the real buff is never null, so later calls only recompute when
			// forced or when artifact attribute 14 changes.
			if(pForce || mLastArtifactBuff != tArtifactBuff || mRealBuffData == null){
				mLastArtifactBuff = tArtifactBuff;
				buffPower(mLastArtifactBuff);
			}
		}
	}
}
