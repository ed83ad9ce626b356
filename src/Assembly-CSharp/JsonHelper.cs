using System;
using UnityEngine;

namespace IdleDefense {
	// JsonUtility reads objects only: a top-level array is read as the field of a wrapping object.
	public static class JsonHelper {

		[Serializable]
		class Wrapper<T> {
			public T[] items;
		}

		public static T[] getJsonArray<T> (string pJson) {
			return JsonUtility.FromJson<Wrapper<T>> ("{\"items\":" + pJson + "}").items;
		}
	}
}
