/*
 * Evaluates a chain of quadratic Bézier arcs stored in a flat point array. Arc n uses points 2n,
 * 2n+1 and 2n+2, so each arc ends where the next one starts, and Size counts arcs as Length/2.
 */
using UnityEngine;

namespace VeldeFen.GolfClubWasteland.Gameplay.Flying.AdvanceFlying
{
	public class PathResolver
	{
		private Vector2[] path;

		public Vector2[] Points => path;

		public void SetPath(Vector2[] path)
		{
			this.path = path;
		}

		public int Size()
		{
			return path.Length / 2;
		}

		public Vector2 EvaluatePosition(float pos)
		{
			// The integer part of pos picks the arc and the fraction is t. For example, pos 1.25
			// uses points 2, 3 and 4 with t = 0.25.
			int currentArc = Mathf.FloorToInt(pos);
			
			int arcNo = currentArc * 2;

			return CalculateBezier(pos - currentArc, path[arcNo], path[arcNo + 1], path[arcNo + 2]);
		}

		private static Vector2 CalculateBezier(float t, Vector2 a, Vector2 b, Vector2 c)
		{
			return (1 - t) * (1 - t) * a + 2 * (1 - t) * t * b + t * t * c;
		}
	}
}
