/*
 * Stores three daily offer card ids, a buy count for each, and the date of the last refresh. The
 * constructor gives card ids the data ids 1, 3 and 5 with default -1, and buy counts 2, 4 and 6
 * with default 0. checkDailyOffer draws new offers when forced or when the date has changed.
 */
using UnityEngine;
using ralderix;
using System;
using System.Collections.Generic;

namespace IdleDefense{
	public class DailyOfferData : DataGroup {

		private const int OFFER_ID_TODAY = 0;

		private StringData mToDay;

		private List<IntegerData> mNormalCardIds = new List<IntegerData>();

		private List<IntegerData> mBuyCount = new List<IntegerData>();		

		private int mOffersCount = 0;
		public DailyOfferData(int pId): base(pId){
			mToDay = addData<StringData> (StringData.create (OFFER_ID_TODAY));

			int id = 1;
			for (int i = 0; i < 3; i++) {
				IntegerData integerData = addData<IntegerData> (IntegerData.create (id++, -1));
				mNormalCardIds.Add (integerData);

				integerData = addData<IntegerData> (IntegerData.create (id++, 0));
				mBuyCount.Add (integerData);
			}
		}

		public void setToDay(string pValue){
			mToDay.setValue (pValue);
		}

		public string getToDay(){
			return mToDay.getValue ();
		}

		/// <summary>
		/// Compares today's date as a ddMMyyyy string with the stored one; a null stored value
		/// counts as a new day.
		/// </summary>
		public bool isNewDay(){
			string todayStr = DateTime.Today.ToString ("ddMMyyyy");
			string storedStr = getToDay ();
			if (storedStr == null || todayStr != storedStr) {
				return true;
			}
			return false;
		}

		public void addBuyCount(int index, int quantity = 1){
			mBuyCount [index].addValue (quantity);
		}

		public int getToDayBuyCount(int index){
			return mBuyCount [index].getValue ();
		}

		public int getCardId(int index){
			return mNormalCardIds [index].getValue ();
		}

		public int countOffers(){
			return mOffersCount;
		}

		/// <summary>
		/// Counts the slots whose card id is not -1.
		/// </summary>
		public override void postLoad (){
			foreach (IntegerData data in mNormalCardIds) {
				if (data.getValue () != -1) {
					mOffersCount++;
				}
			}
		}

		/// <summary>
		/// Slots past offers.Count keep their earlier ids and counts, while the offer count becomes
		/// offers.Count.
		/// </summary>
		public void checkDailyOffer(bool pResetOffers){
			if (pResetOffers || isNewDay()) {
				setToDay (DateTime.Today.Date.ToString ("ddMMyyyy"));
				List<CharacterData> offers = LogicGeneral.calcDailyOffers ();
				for (int i = 0; i < offers.Count; i++) {
					mNormalCardIds [i].setValue (offers [i].getId ());
					mBuyCount [i].setValue (0);
				}			
				mOffersCount = offers.Count;
				RGame.getInstance().getEventDispatcher().raise(new UpdateDailyOffersEvent());
			}
		}
	}
}
