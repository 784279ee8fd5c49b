using UnityEngine;

/// <summary>
/// Curve helpers used to smooth paths through a list of points.
/// </summary>
public static class CubicSpline
{
	/// <summary>
	/// Interpolate the specified v0, v1, v2, v3 and u.
	/// </summary>
	/// <param name="v0">V0.</param>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	/// <param name="v3">V3.</param>
	/// <param name="u">U.</param>
	public static Vector2 Interpolate(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, float u)
	{
		float uSqr = u * u;
		float uCube = uSqr * u;
		// The curve runs from v1 at u = 0 to v2 at u = 1.
		Vector2 a = (v3 - v2) - (v0 - v1);
		Vector2 b = (v0 - v1) - a;
		Vector2 c = v2 - v0;
		Vector2 d = v1;

		return a * uCube + b * uSqr + c * u + d;
	}

	/// <summary>
	/// Interpolate2 the specified v0, v1, v2, v3 and u.
	/// </summary>
	/// <param name="v0">V0.</param>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	/// <param name="v3">V3.</param>
	/// <param name="u">U.</param>
	public static Vector2 Interpolate2(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, float u)
	{
		float uSqr = u * u;
		float uCube = uSqr * u;
		// Cubic Bezier weights: the curve runs from v0 at u = 0 to v3 at u = 1.
		Vector2 a = v3 -3 * v2 + 3 * v1 - v0;
		Vector2 b = 3 * v2 - 6 * v1 + 3 * v0;
		Vector2 c = 3 * v1 - 3 * v0;
		Vector2 d = v0;

		return a * uCube + b * uSqr + c * u + d;
	}

	/// <summary>
	/// Interpolate the specified tb and t.
	/// </summary>
	/// <param name="tb">Tb.</param>
	/// <param name="t">T.</param>
	public static Vector2 Interpolate(Vector2[] tb, float t)
	{
		// Negative t is clamped to the start; each whole step of t moves one point along tb.
		if (t < 0.0f)
		{
			t = 0.0f;
		}

		int p = Mathf.FloorToInt(t);
		float u = t - p;

		// Prepare 4 control points for interpolation
		for (; (p + 3) >= tb.Length; --p) { }

		Vector2 p0 = tb[p];
		Vector2 p1 = tb[p + 1];
		Vector2 p2 = tb[p + 2];
		Vector2 p3 = tb[p + 3];

		return CubicSpline.Interpolate(p0, p1, p2, p3, u);

	}
}
