/*
 * Adds an in-place shuffle to System.Random: each step swaps position i with a random index from 0
 * to i.
 */
using System;
using System.Collections.Generic;

namespace ralderix {
	public static class RandomExtension {

		// Fisher-Yates, in place
		public static void Shuffle<T> (this Random pRandom, List<T> pList) {
			for (int i = pList.Count - 1; i > 0; i--) {
				int j = pRandom.Next (i + 1);
				T item = pList [i];
				pList [i] = pList [j];
				pList [j] = item;
			}
		}
	}
}
