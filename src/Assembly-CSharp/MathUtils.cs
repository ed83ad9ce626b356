using System;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix {
	public static class MathUtils {

		static System.Random mRandom = new System.Random (UnityEngine.Random.Range (0, int.MaxValue));  // UnityEngine.Random: seeded where a run must repeat

		public static float abs (float pValue) {
			return Math.Abs (pValue);
		}

		public static long abs (long pValue) {
			return Math.Abs (pValue);
		}

		public static float max (float pA, float pB) {
			return Math.Max (pA, pB);
		}

		public static int max (int pA, int pB) {
			return Math.Max (pA, pB);
		}

		public static long min (long pA, long pB) {
			return Math.Min (pA, pB);
		}

		public static float pow (float pBase, float pExponent) {
			return (float)Math.Pow (pBase, pExponent);
		}

		public static float sqrt (float pValue) {
			return (float)Math.Sqrt (pValue);
		}

		public static int floorToInt (float pValue) {
			return (int)Math.Floor (pValue);
		}

		public static bool approximately (float pA, float pB) {
			return Math.Abs (pA - pB) < Math.Max (1E-06f * Math.Max (Math.Abs (pA), Math.Abs (pB)), float.Epsilon * 8);
		}

		public static float distance (Vector3 pA, Vector3 pB) {
			return Vector3.Distance (pA, pB);
		}

		public static float sinRad (float pRadians) {
			return (float)Math.Sin (pRadians);
		}

		public static float cosRad (float pRadians) {
			return (float)Math.Cos (pRadians);
		}

		public static float sinDeg (float pDegrees) {
			return sinRad (pDegrees * (float)Math.PI / 180);
		}

		public static float cosDeg (float pDegrees) {
			return cosRad (pDegrees * (float)Math.PI / 180);
		}

		public static float atanRad (float pY, float pX) {
			return (float)Math.Atan2 (pY, pX);
		}

		// from pStart to pEnd, both included
		public static int random (int pStart, int pEnd) {
			return mRandom.Next (pStart, pEnd + 1);
		}

		public static float random (float pStart, float pEnd) {
			return pStart + (float)mRandom.NextDouble () * (pEnd - pStart);
		}

		public static T random<T> (List<T> pList) {
			return pList [mRandom.Next (pList.Count)];
		}

		public static bool randomBoolean () {
			return mRandom.Next (2) == 0;
		}

		// true with a chance of pChance out of pMax
		public static bool randomChance (float pChance, int pMax) {
			return random (0f, pMax) < pChance;
		}

		// whether the rect lies wholly in the ellipse of half-axes pRadiusX, pRadiusY
		public static bool rectInsideEllipse (Vector2 pCenter, float pRadiusX, float pRadiusY, Rect pRect) {
			return insideEllipse (pCenter, pRadiusX, pRadiusY, pRect.xMin, pRect.yMin) && insideEllipse (pCenter, pRadiusX, pRadiusY, pRect.xMax, pRect.yMin)
				&& insideEllipse (pCenter, pRadiusX, pRadiusY, pRect.xMin, pRect.yMax) && insideEllipse (pCenter, pRadiusX, pRadiusY, pRect.xMax, pRect.yMax);
		}

		// whether the rect meets the part of the ellipse between the angles pFromDeg and pToDeg (counter-clockwise from the facing side;
		// pRightSide false mirrors them to face left). pDebugDraw draws the ellipse in the editor's view.
		public static bool intersectOrOverlapEllipseRectangle (Vector2 pCenter, float pRadiusX, float pRadiusY, Rect pRect,
				float pFromDeg = 0, float pToDeg = 360, bool pRightSide = true, bool pDebugDraw = false) {
			if (pDebugDraw) {
				DebugDraw.drawEllipse (pCenter, pRadiusX, pRadiusY, Color.yellow);
			}
			// scaled along y, the ellipse is a circle of radius pRadiusX
			float scaleY = pRadiusX / pRadiusY;
			float nearX = Mathf.Clamp (pCenter.x, pRect.xMin, pRect.xMax) - pCenter.x;
			float nearY = (Mathf.Clamp (pCenter.y, pRect.yMin, pRect.yMax) - pCenter.y) * scaleY;
			if (nearX * nearX + nearY * nearY > pRadiusX * pRadiusX) {
				return false;
			}
			if (pToDeg - pFromDeg >= 360 || pRect.Contains (pCenter)) {
				return true;
			}
			// the arc of directions the rect covers, seen from the center, against the sector
			float mid = angleTo (pCenter, pRect.center, pRightSide);
			float low = 0, high = 0;
			float[] xs = { pRect.xMin, pRect.xMax };
			float[] ys = { pRect.yMin, pRect.yMax };
			foreach (float x in xs) {
				foreach (float y in ys) {
					float delta = deltaAngle (mid, angleTo (pCenter, new Vector2 (x, y), pRightSide));
					low = Math.Min (low, delta);
					high = Math.Max (high, delta);
				}
			}
			return inSector (mid + low, pFromDeg, pToDeg) || inSector (mid + high, pFromDeg, pToDeg)
				|| inRange (deltaAngle (mid, pFromDeg), low, high);
		}

		static float repeat (float pAngle) {
			return pAngle - (float)Math.Floor (pAngle / 360) * 360;
		}

		// from pFrom to pTo the short way, in -180..180
		static float deltaAngle (float pFrom, float pTo) {
			float delta = repeat (pTo - pFrom);
			return delta > 180 ? delta - 360 : delta;
		}

		static bool inRange (float pValue, float pLow, float pHigh) {
			return pValue >= pLow && pValue <= pHigh;
		}

		static bool inSector (float pAngle, float pFromDeg, float pToDeg) {
			return repeat (pAngle - pFromDeg) <= pToDeg - pFromDeg;
		}

		static float angleTo (Vector2 pCenter, Vector2 pPoint, bool pRightSide) {
			float dx = pPoint.x - pCenter.x;
			return (float)(Math.Atan2 (pPoint.y - pCenter.y, pRightSide ? dx : -dx) * 180 / Math.PI);
		}

		static bool insideEllipse (Vector2 pCenter, float pRadiusX, float pRadiusY, float pX, float pY) {
			float dx = (pX - pCenter.x) / pRadiusX;
			float dy = (pY - pCenter.y) / pRadiusY;
			return dx * dx + dy * dy <= 1;
		}
	}
}
