/*
 * Approximates an ellipse in the xy plane with SEGMENTS straight lines joined end to end.
 */
using UnityEngine;

namespace ralderix {
	// Shapes drawn in the editor's scene view (Debug.DrawLine).
	public static class DebugDraw {

		const int SEGMENTS = 32;

		public static void drawEllipse (Vector3 pCenter, float pRadiusX, float pRadiusY, Color pColor) {
			Vector3 last = pCenter + new Vector3 (pRadiusX, 0, 0);
			for (int i = 1; i <= SEGMENTS; i++) {
				// At i = SEGMENTS the angle is 2π, which closes the loop at the start point.
				float angle = i * 2 * Mathf.PI / SEGMENTS;
				Vector3 next = pCenter + new Vector3 (pRadiusX * Mathf.Cos (angle), pRadiusY * Mathf.Sin (angle), 0);
				Debug.DrawLine (last, next, pColor);
				last = next;
			}
		}
	}
}
