using System;
using System.Collections.Generic;

namespace ralderix {
	// Items made by a factory and reused: obtain takes a freed one before making a new one.
	public class Pool<T> {

		Func<Pool<T>, T> mFactory;
		List<T> mAlives = new List<T> ();
		Stack<T> mCache = new Stack<T> ();
		Action<Pool<T>, T> mOnObtain;
		Action<Pool<T>, T> mOnFree;

		Pool (Func<Pool<T>, T> pFactory) {
			mFactory = pFactory;
		}

		public static Pool<T> create (Func<Pool<T>, T> pFactory) {
			return new Pool<T> (pFactory);
		}

		public Pool<T> setOnObtainListener (Action<Pool<T>, T> pListener) {
			mOnObtain = pListener;
			return this;
		}

		public Pool<T> setOnFreeListener (Action<Pool<T>, T> pListener) {
			mOnFree = pListener;
			return this;
		}

		public T obtain () {
			T item = mCache.Count > 0 ? mCache.Pop () : mFactory (this);
			mAlives.Add (item);
			if (mOnObtain != null) {
				mOnObtain (this, item);
			}
			return item;
		}

		public bool free (T pItem) {
			if (!mAlives.Remove (pItem)) {
				return false;
			}
			mCache.Push (pItem);
			if (mOnFree != null) {
				mOnFree (this, pItem);
			}
			return true;
		}

		public void freeAll () {
			for (int i = mAlives.Count - 1; i >= 0; i--) {
				free (mAlives [i]);
			}
		}

		public List<T> getAlives () {
			return mAlives;
		}

		public int getCacheTotal () {
			return mCache.Count;
		}
	}

	// What a pooled game object does when the pool hands it out and takes it back.
	public interface IPoolItem {
		void onItemObtain ();
		void onItemFree ();
	}
}
