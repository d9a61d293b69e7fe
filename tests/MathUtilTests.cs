/*
 * Checks MathUtil's helpers on small hand-computed cases: signed angles and 2D rotation, step and
 * proportional interpolation, slerp the short or long way, nearest points on a segment and a
 * polygon, cubic Bézier value, tangent and perpendicular, point order and a quaternion from a
 * rotation matrix.
 */
using UnityEngine;
using Xunit;

public class MathUtilTests : GameTest
{
	[Fact]
	public void AnglesAndRotation()
	{
		Assert.Equal(Mathf.PI, MathUtil.Deg2Rad(180), 5);
		Assert.Equal(90, MathUtil.Rad2Deg(Mathf.PI / 2), 4);
		// GetAngle is signed and ignores length: (2, 0) to (0, 3) turns +π/2 counter-clockwise,
		// and (0, 1) to (1, 0) turns -π/2.
		Assert.Equal(Mathf.PI / 2, MathUtil.GetAngle(new Vector2(2, 0), new Vector2(0, 3)), 5);
		Assert.Equal(-Mathf.PI / 2, MathUtil.GetAngle(new Vector2(0, 1), new Vector2(1, 0)), 5);
		// Equal vectors must give exactly 0, with no NaN or rounding residue.
		Assert.Equal(0, MathUtil.GetAngle(new Vector2(1, 1), new Vector2(1, 1)));
		// Rotate turns counter-clockwise by radians: (1, 0) by π/2 gives (0, 1).
		Near(new Vector2(0, 1), MathUtil.Rotate(new Vector2(1, 0), Mathf.PI / 2));
	}

	[Fact]
	public void InterpolationsReachAndDoNotPassTheTarget()
	{
		// A step of 5 moves 0 to 5; a step of 50 stops at 10 instead of passing it, and the same
		// holds going down from 10 to 0.
		Assert.Equal(5, MathUtil.LinearInterpolation(0, 10, 5, 1));
		Assert.Equal(10, MathUtil.LinearInterpolation(0, 10, 50, 1));
		Assert.Equal(5, MathUtil.LinearInterpolation(10, 0, 5, 1));
		Assert.Equal(0, MathUtil.LinearInterpolation(10, 0, 50, 1));
		// Moves by a share of the remaining gap: rate 0.1 takes 0 toward 10 to 1, and 10 toward 0
		// to 9.
		Assert.Equal(1, MathUtil.ProportionalInterpolation(0, 10, 0.1f, 1, 0), 5);
		Assert.Equal(9, MathUtil.ProportionalInterpolation(10, 0, 0.1f, 1, 0), 5);
		// Rate 1 with 100 would carry 9.9 far past 10; the result stops exactly at 10.
		Assert.Equal(10, MathUtil.ProportionalInterpolation(9.9f, 10, 1, 100, 0));
		// With the last argument 5, the same 0.1 rate moves 0 to 0.5 instead of 0.1.
		Assert.Equal(0.5f, MathUtil.ProportionalInterpolation(0, 1, 0.1f, 1, 5), 5);
		// Halfway from (1, 0) to (0, 1) on the short arc is 45°; with the flag true it takes the
		// long arc, -270°, whose half is -135°, giving (-0.7071, -0.7071).
		Near(new Vector2(0.7071f, 0.7071f), MathUtil.Slerp(new Vector2(1, 0), new Vector2(0, 1), 0.5f, false));
		Near(new Vector2(-0.7071f, -0.7071f), MathUtil.Slerp(new Vector2(1, 0), new Vector2(0, 1), 0.5f, true));
		// The long way from 0° to -90° is +270°; a quarter of it is 67.5°, giving (0.3827,
		// 0.9239).
		Near(new Vector2(0.3827f, 0.9239f), MathUtil.Slerp(new Vector2(1, 0), new Vector2(0, -1), 0.25f, true));
		// t of 0 gives the start, and t of 1.5 stops at the end rather than going past it.
		Near(new Vector2(1, 0), MathUtil.Slerp(new Vector2(1, 0), new Vector2(0, 1), 0, false));
		Near(new Vector2(0, 1), MathUtil.Slerp(new Vector2(1, 0), new Vector2(0, 1), 1.5f, false));
	}

	[Fact]
	public void NearestPointsOnALineAndAPolygon()
	{
		float fDistance;
		Near(new Vector2(5, 0), MathUtil.GetNearestPointFromLine(new Vector2(5, 5), new Vector2(0, 0), new Vector2(10, 0)));
		// The out distance is how far along the segment the nearest point lies, not the gap: (5,
		// 5) gives 5, (-3, 1) clamps to the start with 0, and (13, 1) clamps to the end with 10,
		// the segment's length.
		Near(new Vector2(5, 0), MathUtil.GetNearestPointFromLine(new Vector2(5, 5), new Vector2(0, 0), new Vector2(10, 0), out fDistance));
		Assert.Equal(5, fDistance, 5);
		Near(new Vector2(0, 0), MathUtil.GetNearestPointFromLine(new Vector2(-3, 1), new Vector2(0, 0), new Vector2(10, 0), out fDistance));
		Assert.Equal(0, fDistance);
		Near(new Vector2(10, 0), MathUtil.GetNearestPointFromLine(new Vector2(13, 1), new Vector2(0, 0), new Vector2(10, 0), out fDistance));
		Assert.Equal(10, fDistance, 5);

		Vector2[] aSquare = { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) };
		Assert.True(MathUtil.IsPointInsidePoly(new Vector2(1, 3), aSquare));
		Assert.False(MathUtil.IsPointInsidePoly(new Vector2(5, 3), aSquare));
		// A point inside the polygon is its own nearest point, with distance 0; (6, 3) outside
		// gets (4, 3) on the right edge, and here the distance is the gap, 2.
		Near(new Vector2(1, 3), MathUtil.GetNearestPointFromPoly(new Vector2(1, 3), aSquare, out fDistance));
		Assert.Equal(0, fDistance);
		Near(new Vector2(4, 3), MathUtil.GetNearestPointFromPoly(new Vector2(6, 3), aSquare, out fDistance));
		Assert.Equal(2, fDistance, 5);
	}

	[Fact]
	public void BezierValueTangentAndPerpendicular()
	{
		Vector2 a = new Vector2(0, 0), b = new Vector2(1, 0), c = new Vector2(2, 0), d = new Vector2(3, 0);
		// Bernstein sum at t = 0.5: 3·0.25·0.5·1 + 3·0.5·0.25·1 = 0.75; the end weights multiply
		// 0.
		Assert.Equal(0.75f, MathUtil.BezierValue(0.5f, 0, 1, 1, 0), 5);
		Near(new Vector2(1.5f, 0), MathUtil.BezierValue(0.5f, a, b, c, d));
		// Evenly spaced points on the x axis make a straight curve whose derivative is (3, 0), so
		// the tangent comes back normalized to (1, 0), and the perpendicular is it turned
		// clockwise, (0, -1).
		Near(new Vector2(1, 0), MathUtil.BezierTan(0.3f, a, b, c, d));
		Near(new Vector2(0, -1), MathUtil.BezierPerp(0.3f, a, b, c, d));
		// A zero derivative at an end, from a = b at t = 0 or c = d at t = 1, still yields (0,
		// -1); with the last point back at a as well, the result is the zero vector.
		Near(new Vector2(0, -1), MathUtil.BezierPerp(0, a, a, c, d));
		Near(new Vector2(0, -1), MathUtil.BezierPerp(1, a, b, d, d));
		Near(Vector2.zero, MathUtil.BezierPerp(0, a, a, c, a));
	}

	[Fact]
	public void PointOrderAndQuaternionFromMatrix()
	{
		Vector3[] aTriangle = { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) };
		// (0,0), (1,0), (0,1) winds counter-clockwise; the reversed array is clockwise, and two
		// points count as Colinear.
		Assert.Equal(MathUtil.PointOrder.ConterClockWise, MathUtil.GetPointOrder(aTriangle));
		System.Array.Reverse(aTriangle);
		Assert.Equal(MathUtil.PointOrder.Clockwise, MathUtil.GetPointOrder(aTriangle));
		Assert.Equal(MathUtil.PointOrder.Colinear, MathUtil.GetPointOrder(new[] { Vector3.zero, Vector3.one }));

		// Entries never set read 0, so the rows are [0 -1 0; 1 0 0; 0 0 1], a 90° turn about z,
		// whose quaternion is (0, 0, sin 45°, cos 45°) = (0, 0, 0.7071, 0.7071).
		Matrix4x4 m = new Matrix4x4();
		m[0, 1] = -1;
		m[1, 0] = 1;
		m[2, 2] = 1;
		Quaternion q = MathUtil.QuaternionFromMatrix(m);
		Near(new Vector3(0, 0, 0.7071f), new Vector3(q.x, q.y, q.z));
		Assert.Equal(0.7071f, q.w, 4);
	}
}
