/*
 * Holds an ordered list of child FunData items, each with a unique id, and passes every
 * persistence call on to them: key, saver, changed flag, load, save, delete, reset and postLoad.
 * Each child's storage key is the group's key, then ".", then the child id. The child count is
 * kept in an IntegerData stored under the group's own key. Children are never rebuilt from
 * storage, so the same children must be added before load() runs for their saved values to be read
 * back.
 */
using System;
using System.Collections.Generic;

namespace ralderix {
	public class DataGroup: FunData {
		List<FunData> mChildList;
		/// <summary>
		/// Shares the group's key, because the group itself writes nothing (its getSaveString
		/// returns null); its value is set on insert and on save.
		/// </summary>
		IntegerData mChildCount;

		public DataGroup (int pId): base(pId) {
			mChildCount = IntegerData.create (0);
			mChildList = new List<FunData> ();
		}

		public T getDataByIndex<T>(int pIndex) where T: FunData {
			if (pIndex >= 0 && pIndex < mChildList.Count) {
				return mChildList [pIndex] as T;
			}
			return null;
		}

		public T getDataById<T>(int pId) where T: FunData {
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				if (mChildList [i].getId () == pId) {
					return mChildList [i] as T;
				}
			}
			return null;
		}

		public List<FunData> getChildDatas() {
			return mChildList;
		}

		/// <summary>
		/// Leaves the child without a key while the group has none; setKey later keys every
		/// existing child. Example: group key "player" and child id 3 give "player.3".
		/// </summary>
		public void setChildKey(FunData pData) {
			if (hasKey ()) {
				pData.setKey (formatChildKey (pData.getId ()));
			}
		}

		/// <summary>
		/// Returns the stored count, which insert, save and load refresh, not the live list size.
		/// </summary>
		public int getLastChildAdded() {
			return mChildCount.getValue ();
		}

		protected override string getSaveString () {
			return null;
		}

		protected override void loadFromString (string pSaveString) {
			//ignore
		}

		public override void load() {
			base.load ();
			mChildCount.load ();
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				mChildList [i].load ();
			}
		}

		public override void save() {
			// mEnableCommit is static and shared by every FunData, so turning it off stops each
			// child's save from committing on its own. A single commit then runs at the end, only
			// if commits were on before, and the old setting is restored.
			bool oldCommitEnable = isEnableCommit ();
			setCommitEnable (false);
			base.save ();
			int total = mChildList.Count;
			// setValue marks the count changed only when it differs, so its save writes only in
			// that case.
			mChildCount.setValue (total);
			mChildCount.save ();
			for (int i = 0; i < total; i ++) {
				mChildList [i].save ();
			}
			if (oldCommitEnable) {
				commit ();
			}
			setCommitEnable (oldCommitEnable);
		}

		public override FunData setKey (string pKey) {
			base.setKey (pKey);
			mChildCount.setKey (pKey);
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {  
				setChildKey (mChildList [i]);
			}
			return this;
		}

		public override FunData setDataSaver (DataSaver pDataSaver) {
			base.setDataSaver (pDataSaver);
			mChildCount.setDataSaver (pDataSaver);
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				mChildList [i].setDataSaver (pDataSaver);
			}
			return this;
		}

		public override FunData setDataChanged (bool pChanged) {
			base.setDataChanged (pChanged);
			mChildCount.setDataChanged (pChanged);
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				mChildList [i].setDataChanged (pChanged);
			}
			return this;
		}

		/// <summary>
		/// Clears the group's own key, which is also the count's key, then each child's stored
		/// value, and then drops the children from the list.
		/// </summary>
		public override void deleteData() {
			base.deleteData ();
			int total = mChildList.Count;
			for (int i = total - 1; i >= 0; i--) {
				mChildList [i].deleteData ();
			}
			mChildList.Clear ();
		}

		/// <summary>
		/// Resets only the children; the group and its count are left as they are.
		/// </summary>
		public override void resetData() {
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				mChildList [i].resetData ();
			}
		}

		public override void postLoad() {
			base.postLoad ();
			int total = mChildList.Count;
			for (int i = 0; i < total; i++) {
				mChildList [i].postLoad ();
			}
		}

		public T addData<T>(T pData) where T: FunData {
			return insertData (-1, pData);
		}

		/// <summary>
		/// Throws when the id is already present. A negative index appends, while a non-negative
		/// index goes through List.Insert, which throws past the end. The new child takes the
		/// group's key prefix and saver.
		/// </summary>
		public virtual T insertData<T>(int pIndex, T pData) where T: FunData {
			if (containsId (pData.getId ())) {
				throw new System.Exception (string.Format ("{0}.insertData({1}): id {2} is already used.", GetType ().Name, pData.GetType ().Name, pData.getId ()));
			}
			if (pIndex >= 0) {
				mChildList.Insert (pIndex, pData);
			} else {
				mChildList.Add (pData);
			}
			mChildCount.setValue (mChildList.Count);
			setChildKey (pData);
			pData.setDataSaver (getDataSaver());
			return pData;
		}

		public bool containsId (int pId) {
			return getDataById<FunData> (pId) != null;
		}

		public int size() {
			return mChildList.Count;
		}

		/// <summary>
		/// Does nothing when the id is absent; otherwise clears the child's stored value and
		/// removes it from the list.
		/// </summary>
		public void deleteDataById(int pId) {
			FunData data = getDataById<FunData> (pId);
			if (data != null) {
				data.deleteData ();
				mChildList.Remove (data);
			}
		}

		public void deleteDataByIndex(int pIndex) {
			FunData data = getDataByIndex<FunData> (pIndex);
			if (data != null) {
				data.deleteData ();
				mChildList.Remove (data);
			}
		}

		string formatChildKey (int pChildId) {
			return string.Format("{0}.{1}", getKey(), pChildId);
		}

		public static DataGroup create(int pId) {
			return new DataGroup (pId);
		}
	}
}
