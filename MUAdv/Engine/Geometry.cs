/*
 * Axis-aligned rectangle tests and a 2D line-segment intersection test, both working on XNA
 * Vector2 values. BoundingBox2D keeps two corner points that callers may set in any order. inverse
 * reorders them so topLeft holds the smaller coordinates, while contains works in either order.
 * segmentIntersects combines the cross-product helper direction with the range check onSegment to
 * decide both crossing and touching cases.
 */
using System;
using Microsoft.Xna.Framework;

namespace Engine
{
	/// <summary>
	/// A simple rectangle container.
	/// </summary>
	public class BoundingBox2D {
		public Vector2 topLeft;
		public Vector2 bottomRight;
		public BoundingBox2D() {
			topLeft = new Vector2 (0, 0);
			bottomRight = new Vector2 (0, 0);
		}
		/// <summary>
		/// Swaps each axis separately, so a box from (5,1) to (2,4) becomes one from (2,1) to
		/// (5,4).
		/// </summary>
		public void inverse() {
			if (topLeft.Y > bottomRight.Y) {
				float temp = topLeft.Y;
				topLeft.Y = bottomRight.Y;
				bottomRight.Y = temp;
			}
			if (topLeft.X > bottomRight.X) {
				float temp = topLeft.X;
				topLeft.X = bottomRight.X;
				bottomRight.X = temp;
			}
		}
		/// <summary>
		/// Points on the edges count as inside, and corner order does not matter because min and
		/// max are taken per axis.
		/// </summary>
		public bool contains(Vector2 p) {
			float minX = Math.Min (topLeft.X, bottomRight.X);
			float maxX = Math.Max (topLeft.X, bottomRight.X);
			float minY = Math.Min (topLeft.Y, bottomRight.Y);
			float maxY = Math.Max (topLeft.Y, bottomRight.Y);
			return p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY;
		}
	};
	/// <summary>
	/// A simple collection of geometry-based functions.
	/// </summary>
	static class geometry {
		// helper function to calculate the cross product.
		private static float direction(Vector2 Ap, Vector2 Bp, Vector2 Cp) {
			// Returns the sign of (C-A)×(B-A): positive or negative means C lies on one side or
			// the other of the line through A and B, and zero means the three points are
			// collinear.
			float dx1 = Cp.X - Ap.X;
			float dy1 = Cp.Y - Ap.Y;
			float dx2 = Bp.X - Ap.X;
			float dy2 = Bp.Y - Ap.Y;
			return dx1 * dy2 - dy1 * dx2;
		}
		// more helper
		private static float min(float a, float b) {
			return Math.Min(a, b);
		}
		// more helper
		private static float max(float a, float b) {
			return Math.Max(a, b);
		}
		/// <summary>
		/// Only checks that Cp falls within the x and y ranges of segment A-B, so it works as an
		/// on-segment test only when Cp is already collinear; that is why every call is paired with
		/// a zero direction.
		/// </summary>
		private static bool onSegment(Vector2 Ap, Vector2 Bp, Vector2 Cp) {
			return ((min(Ap.X, Bp.X) <= Cp.X) && (Cp.X <= max(Ap.X, Bp.X)) && (min(Ap.Y, Bp.Y) <= Cp.Y) && (Cp.Y <= max(Ap.Y, Bp.Y)));
		}
		// The exported function. checks if two line segments intersect.
		public static bool segmentIntersects(Vector2 line1_1, Vector2 line1_2, Vector2 line2_1, Vector2 line2_2) {
			float d1 = direction (line2_1, line2_2, line1_1);
			float d2 = direction (line2_1, line2_2, line1_2);
			float d3 = direction (line1_1, line1_2, line2_1);
			float d4 = direction (line1_1, line1_2, line2_2);
			// A proper crossing needs each segment's endpoints strictly on opposite sides of the
			// other. For (0,0)-(2,2) against (0,2)-(2,0), d1 is 4 and d2 is -4, and d3 and d4 also
			// differ in sign.
			if (d1 > 0 && d2 < 0 || d1 < 0 && d2 > 0) {
				if (d3 > 0 && d4 < 0 || d3 < 0 && d4 > 0) {
					return true;
				}
			}
			// These four checks catch an endpoint lying exactly on the other segment, so touching
			// segments and overlapping collinear segments also count as intersecting.
			if (d1 == 0 && onSegment (line2_1, line2_2, line1_1)) {
				return true;
			}
			if (d2 == 0 && onSegment (line2_1, line2_2, line1_2)) {
				return true;
			}
			if (d3 == 0 && onSegment (line1_1, line1_2, line2_1)) {
				return true;
			}
			if (d4 == 0 && onSegment (line1_1, line1_2, line2_2)) {
				return true;
			}
			return false;
		}
	}
}
