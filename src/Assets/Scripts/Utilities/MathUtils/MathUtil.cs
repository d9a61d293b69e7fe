using UnityEngine;

public class MathUtil 
{
	public enum PointOrder
	{
		Colinear = 0,
		Clockwise = 1,
		ConterClockWise = 2,
	}

	#region Helpers

	/// <summary>
	/// Converting Degree to Radian
	/// </summary>
	/// <param name="_fAngle">_fAngle Degree angle to be converted</param>
	/// <returns>Out put Radian</returns>
	public static float Deg2Rad (float _fAngle) 
	{
		return _fAngle / 180.0f * Mathf.PI;
	}
	
	/// <summary>
	/// Converting Radian to Degree
	/// </summary>
	/// <param name="_fRad">_fRad Radian angle to be converted</param>
	/// <returns>Out put Degree</returns>
	public static float Rad2Deg (float _fRad) 
	{
		return _fRad / Mathf.PI * 180.0f;
	}

	/// <summary>
	/// Calculates the order of the points, if clockwise or counterclockwise (This function was only tested on 2D points, tho it could work on 3D points too)
	/// </summary>
	/// <param name="_vPoints">Array of points to be evaluated</param>
	/// <returns>Retruns values of the enum PointOder, to be interpreted</returns>
	public static PointOrder GetPointOrder(Vector3[] _vPoints) 
	{
		// Counts the sign of each turn instead of summing an area, so the majority of turns
		// decides, and only x and y are read. With y up, (0,0), (1,0), (0,1) turns left three
		// times, giving +3 and ConterClockWise.
		int nSum = 0;
		// Fewer than three points have no turn and report Colinear.
		if (_vPoints.Length < 3)
		{
			return PointOrder.Colinear;
		}
		for (int i = 0; i < _vPoints.Length; i++)
		{
			// Indices wrap, so the last two turns reuse the first points.
			int nNextIdx = (i + 1) % _vPoints.Length;
			int nNext2Idx = (i + 2) % _vPoints.Length;
			float fCrossproductZ = (_vPoints[nNextIdx].x - _vPoints[i].x) * (_vPoints[nNext2Idx].y - _vPoints[nNextIdx].y);
			fCrossproductZ -= (_vPoints[nNextIdx].y - _vPoints[i].y) * (_vPoints[nNext2Idx].x - _vPoints[nNextIdx].x);

			if (fCrossproductZ < 0)
			{
				nSum--;
			}
			else if (fCrossproductZ > 0)
			{
				nSum++;
			}
		}

		// Equal numbers of left and right turns cancel and also give Colinear.
		if (nSum > 0)
		{
			return PointOrder.ConterClockWise;
		}
		else if (nSum < 0)
		{
			return PointOrder.Clockwise;
		}
		return PointOrder.Colinear;
	}

	/// <summary>
	/// Gets the angle between two vectors in radians
	/// </summary>
	/// <param name="_vFrom">_vFrom first vector</param>
	/// <param name="_vTo">_vTo second vector</param>
	/// <returns>Returns angle in radians </returns>
	public static float GetAngle(Vector2 _vFrom, Vector2 _vTo) 
	{
		// Equal vectors return 0 before normalizing. The result is signed, in [-π, π]. It is
		// positive when _vTo lies counterclockwise of _vFrom, so (2,0) to (0,3) gives π/2.
		if (_vFrom == _vTo)
		{
			return 0;
		}

		// Inputs need not be unit length. A zero vector normalizes to zero, so its dot is 0 and
		// the angle comes out as π/2.
		if (_vFrom.sqrMagnitude != 1)
		{
			_vFrom.Normalize();
		}
		if (_vTo.sqrMagnitude != 1)
		{
			_vTo.Normalize();
		}

		// The clamp keeps rounding from pushing the dot past ±1, where Acos gives NaN.
		float fAngle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(_vFrom, _vTo), -1, 1));
		// The z of the 2D cross product gives the sign. Exactly opposite vectors give 0 there and
		// stay at +π.
		if (_vFrom.x * _vTo.y - _vFrom.y * _vTo.x < 0)
		{
			fAngle = -fAngle;
		}
		return fAngle;
	}

	/// <summary>
	/// Calculates a quaternion from a transformation matrix
	/// </summary>
	public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
	{
		// Only the upper 3x3 is read, and it must be a pure rotation, since scale changes the
		// magnitudes. For 90 degrees about z (m[0,1] = -1, m[1,0] = 1, m[2,2] = 1), w and z both
		// come out near 0.7071.
		Quaternion q = new Quaternion();
		// Max(0, ...) keeps rounding below zero out of Sqrt. w stays non-negative, and the other
		// signs come from the off-diagonal differences below.
		q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2; 
		q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2; 
		q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2; 
		q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2;
		// Mathf.Sign(0) is 1, so a zero difference leaves the component unchanged.
		q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
		q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
		q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));
		return q;
	}
	
	/// <summary>
	/// Rotates given vector by given angle
	/// </summary>
	/// <param name="_Vector">Vector to be rotated</param>
	/// <param name="_fAngle">Angle to rotate in radians</param>
	public static Vector2 Rotate(Vector2 _Vector, float _fAngle) 
	{
		// Positive angles turn counterclockwise, so (1,0) by π/2 gives (0,1).
		float fCosAngle = Mathf.Cos(_fAngle);
		float fSinAngle = Mathf.Sin(_fAngle);

		return new Vector2(_Vector.x * fCosAngle - _Vector.y * fSinAngle, _Vector.x * fSinAngle + _Vector.y * fCosAngle);
	}
	
	/// <summary>
	/// Linear Interpolate given values
	/// </summary>
	public static float LinearInterpolation(float _fCurrent, float _fWanted, float _fSpeed, float _fDelta)
	{
		// Steps by |_fDelta * _fSpeed| toward the target and clamps there, so it never overshoots;
		// the signs of speed and delta are ignored. From 0 toward 10 with speed 5 and delta 1
		// gives 5.
		float fSpeed = Mathf.Abs(_fDelta * _fSpeed);
		if (_fCurrent > _fWanted)
		{
			_fCurrent -= fSpeed;
			if (_fCurrent < _fWanted)
			{
				_fCurrent = _fWanted;
			}
		}
		else if (_fCurrent < _fWanted)
		{
			_fCurrent += fSpeed;
			if (_fCurrent > _fWanted)
			{
				_fCurrent = _fWanted;
			}
		}

		return _fCurrent;
	}

	/// <summary>
	/// Linear Interpolate given values, interpoaltion speed changes according to the distance
	/// </summary>
	public static float ProportionalInterpolation(float _fCurrent, float _fWanted, float _fDelta, float _fSpeed, float _fMinSpeed)
	{
		// Speed is the remaining distance times _fSpeed, raised to at least _fMinSpeed, then
		// scaled by _fDelta. Here _fDelta comes before _fSpeed, unlike in LinearInterpolation.
		// From 0 toward 10 with delta 0.1 and speed 1, the step is 10 * 1 * 0.1 = 1.
		float fSpeed = Mathf.Abs((_fWanted - _fCurrent) * _fSpeed);
		// Without this floor the step shrinks with the distance and the target is only approached,
		// never reached.
		if (fSpeed < _fMinSpeed)
		{
			fSpeed = _fMinSpeed;
		}
		fSpeed *= _fDelta;

		if (_fCurrent > _fWanted)
		{
			_fCurrent -= fSpeed;
			if (_fCurrent < _fWanted)
			{
				_fCurrent = _fWanted;
			}
		}
		else if (_fCurrent < _fWanted)
		{
			_fCurrent += fSpeed;
			if (_fCurrent > _fWanted)
			{
				_fCurrent = _fWanted;
			}
		}
		return _fCurrent;
	}
	
	/// <summary>
	/// Interpolates between from and to
	/// </summary>
	/// <param name="_vFrom">Vector to be interpolated from</param>
	/// <param name="_vTo">Vector to be interpolated to</param>
	/// <param name="_fRatio">The amount to interpolate</param>
	/// <param name="_bLongPath">_bLongPath if true, will interpolate in the long way</param>
	/// <returns>Returns the interpolated vector</returns>
	public static Vector2 Slerp(Vector2 _vFrom, Vector2 _vTo, float _fRatio, bool _bLongPath)
	{
		// These early returns clamp the ratio to [0, 1].
		if (_vFrom == _vTo || _fRatio <= 0)
		{
			return _vFrom;
		}
		if (_fRatio >= 1)
		{
			return _vTo;
		}

		// Both inputs are taken as unit length, because the angle comes from their raw dot. The
		// result is _vFrom rotated, so it keeps _vFrom's length.
		float fAngle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(_vFrom, _vTo), -1, 1));

		// Nearly parallel vectors skip the rotation.
		if (fAngle < 0.00001f)
		{
			return _vTo;
		}

		if (_vFrom.x * _vTo.y - _vFrom.y * _vTo.x < 0)
		{
			fAngle = -fAngle;
		}

		if (_bLongPath)
		{
			// Switches to the other way round: +π/2 becomes -3π/2, so at ratio 0.5, (1,0) toward
			// (0,1) turns to (-0.7071, -0.7071).
			fAngle -= Mathf.Sign(fAngle) * Mathf.PI * 2;
		}
		fAngle *= _fRatio;
		float fCos = Mathf.Cos(fAngle);
		float fSin = Mathf.Sin(fAngle);

		return new Vector2(fCos * _vFrom.x - fSin * _vFrom.y, fSin * _vFrom.x + fCos * _vFrom.y);
	}

	/// <summary>
	/// Returns the nearest point from given line
	/// </summary>
	/// <param name="_vPoint">Point to test</param>
	/// <param name="_vStart">Start of the line</param>
	/// <param name="_vEnd">End of the line</param>
	public static Vector2 GetNearestPointFromLine(Vector2 _vPoint, Vector2 _vStart, Vector2 _vEnd)
	{
		// _vStart and _vEnd must differ. A zero length makes 1 / fBoneLength infinite and the
		// result NaN.
		Vector2 vBoneStartToEnd = _vEnd - _vStart;
		Vector2 vBoneStartToP = _vPoint - _vStart;

		float fBoneLength = vBoneStartToEnd.magnitude;
		vBoneStartToEnd *= 1 / fBoneLength;
		// fDot is the projection length measured from _vStart, and the result is clamped to the
		// segment's ends. (5,5) on (0,0)-(10,0) gives (5,0).
		float fDot = Vector2.Dot(vBoneStartToEnd, vBoneStartToP);

		if (fDot < 0) 
		{
			return _vStart;
		}
		else if (fDot > fBoneLength) 
		{
			return _vEnd;
		}

		return _vStart + vBoneStartToEnd * fDot;
	}

	/// <summary>
	/// Returns the nearest point from given line
	/// </summary>
	/// <param name="_vPoint">_vPoint Point to test</param>
	/// <param name="_vStart">_vStart Start of the line</param>
	/// <param name="_vEnd">_vEnd End of the line</param>
	/// <param name="_fDistance">No Ref (out) Distance to the point</param>
	/// <returns>Returns the nearest point inside given line ('s bounds)</returns>
	public static Vector2 GetNearestPointFromLine(Vector2 _vPoint, Vector2 _vStart, Vector2 _vEnd, out float _fDistance)
	{
		// _fDistance is the distance along the segment from _vStart, clamped to [0, length], not
		// the distance to _vPoint. (13,1) on (0,0)-(10,0) gives (10,0) and 10.
		Vector2 vBoneStartToEnd = _vEnd - _vStart;
		Vector2 vBoneStartToP = _vPoint - _vStart;

		float fBoneLength = vBoneStartToEnd.magnitude;
		vBoneStartToEnd *= 1 / fBoneLength;
		float fDot = Vector2.Dot(vBoneStartToEnd, vBoneStartToP);

		if (fDot < 0)
		{
			_fDistance = 0;
			return _vStart;
		}
		else if (fDot > fBoneLength)
		{
			_fDistance = fBoneLength;
			return _vEnd;
		}

		_fDistance = fDot;
		return _vStart + vBoneStartToEnd * fDot;
	}
	
	public static float BezierValue(float _fRatio, float _fStart, float _fControlStart, float _fControlEnd, float _fEnd)
	{
		// Cubic Bernstein form. At ratio 0.5 with 0, 1, 1, 0, the two middle terms are each 3 *
		// 0.25 * 0.5, for a total of 0.75.
		float OneMinusT = 1-_fRatio;
		return (_fStart * OneMinusT * OneMinusT * OneMinusT) + (3 * _fControlStart * OneMinusT * OneMinusT * _fRatio) + (3 * _fControlEnd * OneMinusT * _fRatio * _fRatio) + (_fEnd * _fRatio * _fRatio * _fRatio);
	}

	
	/// <summary>
	/// Returns a point on a Bezier Curve by _fRatio (0 to 1) parameter
	/// </summary>
	/// <param name="_fRatio">_fRatio ranges from 0 to 1 </param>
	/// <param name="_vStart">Starting Point (anchor)</param>
	/// <param name="_vControlStart">Start Controller Point</param>
	/// <param name="_vControlEnd">End Controller Point</param>
	/// <param name="_vEnd">Ending Point (anchor)</param>
	public static Vector2 BezierValue(float _fRatio, Vector2 _vStart, Vector2 _vControlStart, Vector2 _vControlEnd, Vector2 _vEnd)
	{
		float fMinusRatio = 1 - _fRatio;
		// [The Formula]
		// B(t) = Start * (1-t)^3
		// Controll_Start * 3 * (1-t)^2 * t
		// Controll_End * 3 * (1-t) * t^2
		// End * t^3
		return _vStart * (fMinusRatio * fMinusRatio * fMinusRatio) +
				_vControlStart * (3 * fMinusRatio * fMinusRatio * _fRatio) +
				_vControlEnd * (3 * fMinusRatio * _fRatio * _fRatio) +
				_vEnd * (_fRatio * _fRatio * _fRatio);
	}

	/// <summary>
	/// Returns the tangent of the bezier curve at _fRatio (0 to 1) parameter 
	/// </summary>
	/// <param name="_fRatio"> _fRatio ranges from 0 to 1 </param>
	/// <param name="_vStart">Starting Point (anchor) </param>
	/// <param name="_vControlStart">Start Controller Point </param>
	/// <param name="_vControlEnd">End Controller Point </param>
	/// <param name="_vEnd">Ending Point (anchor) </param>
	public static Vector2 BezierTan(float _fRatio, Vector2 _vStart, Vector2 _vControlStart, Vector2 _vControlEnd, Vector2 _vEnd)
	{
		// De Casteljau: vF - vE points along the derivative. The clamp keeps the ratio in [0.001,
		// 0.999]. The result has unit length, or is the raw tiny vector when its length is 0.00001
		// or less.
		_fRatio = Mathf.Clamp(_fRatio, 0.001f, 0.999f);
		Vector2 vA = (_vControlStart - _vStart) * _fRatio + _vStart;
		Vector2 vB = (_vControlEnd - _vControlStart) * _fRatio + _vControlStart;
		Vector2 vC = (_vEnd - _vControlEnd) * _fRatio + _vControlEnd;

		Vector2 vE = (vB - vA) * _fRatio + vA;
		Vector2 vF = (vC - vB) * _fRatio + vB;

		vF -= vE;

		float fLen = vF.magnitude;
		if (fLen > 0.00001f)
		{
			vF /= fLen;
		}
		return vF;
	}
	
	/// <summary>
	/// Returns the perpendicular vector to the curve at _fRatio (0 to 1) parameter 
	/// </summary>
	/// <param name="_fRatio"> _fRatio ranges from 0 to 1 </param>
	/// <param name="_vStart">Starting Point (anchor) </param>
	/// <param name="_vControlStart">Start Controller Point </param>
	/// <param name="_vControlEnd">End Controller Point </param>
	/// <param name="_vEnd">Ending Point (anchor) </param>
	public static Vector2 BezierPerp(float _fRatio, Vector2 _vStart, Vector2 _vControlStart, Vector2 _vControlEnd, Vector2 _vEnd)
	{
		//Some checks to hanle extreme cases, when controll points and anchors are on the same point
		if (_fRatio < 0.001f)
		{
			// At the start the first control leg gives the direction. If the control sits on the
			// anchor, the chord Start to End is used, and if that is zero too, the result is zero.
			Vector2 vToReturn = _vControlStart - _vStart;
			if (vToReturn.sqrMagnitude < 0.00001f)
			{
				vToReturn = _vEnd - _vStart;
			}

			if (vToReturn.sqrMagnitude < 0.00001f)
			{
				return Vector2.zero;
			}
			
			// (y, -x) turns clockwise by 90 degrees, as in the middle branch, so a tangent of
			// (1,0) gives (0,-1).
			Vector2 vAA = new Vector2(vToReturn.y, -vToReturn.x);
			return vAA.normalized;
		}
		else if (_fRatio > 0.999f)
		{
			// The same fallbacks apply at the end, using the last control leg.
			Vector2 vToReturn = _vEnd - _vControlEnd;
			if (vToReturn.sqrMagnitude < 0.00001f)
			{
				vToReturn = _vEnd - _vStart;
			}

			if (vToReturn.sqrMagnitude < 0.00001f)
			{
				return Vector2.zero;
			}
			
			Vector2 vAA = new Vector2(vToReturn.y, -vToReturn.x);
			return vAA.normalized;
		}

		// Calculates the tangent as a linear interpolation
		// of all tangents at the current ratio
		_fRatio = Mathf.Clamp(_fRatio, 0.001f, 0.999f);
		Vector2 vA = (_vControlStart - _vStart) * _fRatio + _vStart;
		Vector2 vB = (_vControlEnd - _vControlStart) * _fRatio + _vControlStart;
		Vector2 vC = (_vEnd - _vControlEnd) * _fRatio + _vControlEnd;
		
		Vector2 vE = (vB - vA) * _fRatio + vA;
		Vector2 vF = (vC - vB) * _fRatio + vB;
		
		vF -= vE;

		//Just to stay simmilar to the tangent, perpendicular is based on the tangent
		vF = new Vector2(vF.y, -vF.x);
		
		float fLen = vF.magnitude;

		if (fLen > 0.00001f)
		{
			vF /= fLen;
		}
		return vF;
	}
	/// <summary>
	/// Determines whether the given point is inside give polygon
	/// </summary>
	/// <param name="_vPoint">_vPoint Position to test</param>
	/// <param name="_vPoly">_vPoly Polygon..</param>
	/// <returns>Returns true if inside</returns>
	public static bool IsPointInsidePoly(Vector2 _vPoint, Vector2[] _vPoly)
	{
		bool c = false;
		int j = _vPoly.Length - 1;
		// Even-odd crossing test with a ray toward +x. The half-open y test counts a vertex on the
		// ray once and skips horizontal edges, so the division never has a zero denominator.
		// Either winding works, points exactly on an edge may land either way, and an empty array
		// gives false.
		for (int i = 0; i < _vPoly.Length; j = i++)
		{
			if ((((_vPoly[i].y <= _vPoint.y) && (_vPoint.y < _vPoly[j].y)) || ((_vPoly[j].y <= _vPoint.y) && (_vPoint.y < _vPoly[i].y))) &&
				(_vPoint.x < (_vPoly[j].x - _vPoly[i].x) * (_vPoint.y - _vPoly[i].y) / (_vPoly[j].y - _vPoly[i].y) + _vPoly[i].x))
			{
				c = !c;
			}
		}
		return c;
	}

	/// <summary>
	/// Gets the closest point frin a give polygon
	/// </summary>
	/// <param name="_vPoint">Point to Test</param>
	/// <param name="_vPoly">Polygon</param>
	/// <param name="_fDistance">No Ref (out) Approximate distance from the polyline</param>
	public static Vector2 GetNearestPointFromPoly(Vector2 _vPoint, Vector2[] _vPoly, out float _fDistance)
	{
		// A point inside is its own nearest point, at distance 0.
		if (IsPointInsidePoly(_vPoint, _vPoly))
		{
			_fDistance = 0;
			return _vPoint;
		}
		float fDistance = float.MaxValue;
		Vector2 vClosest = _vPoint;
		Vector2 vTemp = Vector2.zero;
		float fTemp = 0;
		// Compares squared distances over every edge, including the closing edge from last to
		// first, and takes one Sqrt at the end. Consecutive vertices must differ. Unlike the line
		// overload, _fDistance is a true distance: (6,3) against the square (0,0)-(4,4) gives
		// (4,3) and 2.
		for (int i = 0; i < _vPoly.Length; ++i)
		{
			vTemp = GetNearestPointFromLine(_vPoint, _vPoly[i], _vPoly[(i + 1) % _vPoly.Length]);
			fTemp = (vTemp - _vPoint).sqrMagnitude;
			if (fTemp < fDistance)
			{
				fDistance = fTemp;
				vClosest = vTemp;
			}
		}
		_fDistance = Mathf.Sqrt(fDistance);
		return vClosest;
	}
	
	#endregion
}
