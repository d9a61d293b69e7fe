// Stand-in for Unity's engine (UnityEngine): Physics.SphereCast, swept for real against the triangles of the
// MeshColliders of active objects, in world space. A collider that the sphere overlaps at its start is not hit.
namespace UnityEngine
{
	/// <summary>
	/// Carries only point, normal, distance and collider, where Unity's RaycastHit also exposes
	/// members such as transform, rigidbody and triangleIndex.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public static bool SphereCast(Vector3 _vOrigin, float _fRadius, Vector3 _vDirection, out RaycastHit _Hit, float _fDistance, int _iLayerMask)
		{
			_Hit = new RaycastHit();
			Vector3 d = _vDirection.normalized;
			float fBest = _fDistance;
			foreach (GameObject pObj in GameObject.s_All)
			{
				MeshCollider pCollider = pObj.GetComponent<MeshCollider>();
				// Only the object's active flag and the layer are checked, not whether the
				// collider itself is enabled or is a trigger, which Unity's SphereCast also takes
				// into account.
				if (!pObj.active || (_iLayerMask & (1 << pObj.layer)) == 0 || pCollider == null || pCollider.sharedMesh == null) continue;
				Vector3[] v = System.Array.ConvertAll(pCollider.sharedMesh.vertices, pObj.transform.TransformPoint);
				int[] aTris = pCollider.sharedMesh.triangles;
				bool bOverlap = false;
				for (int i = 0; i + 2 < aTris.Length && !bOverlap; i += 3)
					bOverlap = DistanceSq(_vOrigin, v[aTris[i]], v[aTris[i + 1]], v[aTris[i + 2]]) < _fRadius * _fRadius;
				if (bOverlap) continue;
				for (int i = 0; i + 2 < aTris.Length; i += 3)
				{
					Vector3 a = v[aTris[i]], b = v[aTris[i + 1]], c = v[aTris[i + 2]];
					Sweep(_vOrigin, d, _fRadius, a, b, c, pCollider, ref fBest, ref _Hit);
					SweepEdge(_vOrigin, d, _fRadius, a, b, pCollider, ref fBest, ref _Hit);
					SweepEdge(_vOrigin, d, _fRadius, b, c, pCollider, ref fBest, ref _Hit);
					SweepEdge(_vOrigin, d, _fRadius, c, a, pCollider, ref fBest, ref _Hit);
				}
			}
			return _Hit.collider != null;
		}

		static void Keep(Vector3 _vOrigin, Vector3 _vDir, float _t, Vector3 _vPoint, Collider _Collider, ref float _fBest, ref RaycastHit _Hit)
		{
			if (_t < 0 || _t > _fBest) return;
			_fBest = _t;
			_Hit.point = _vPoint;
			_Hit.normal = (_vOrigin + _vDir * _t - _vPoint).normalized;
			_Hit.distance = _t;
			_Hit.collider = _Collider;
		}

		// The face, then each vertex of the triangle.
		static void Sweep(Vector3 o, Vector3 d, float r, Vector3 a, Vector3 b, Vector3 c, Collider _Collider, ref float _fBest, ref RaycastHit _Hit)
		{
			Vector3 n = Vector3.Cross(b - a, c - a).normalized;
			float s = Vector3.Dot(o - a, n);
			Vector3 nSide = s < 0 ? -n : n;
			float dn = Vector3.Dot(d, nSide);
			if (n != Vector3.zero && dn < 0)
			{
				float t = (Mathf.Abs(s) - r) / -dn;
				Vector3 p = o + d * t - nSide * r;
				if (Inside(p, a, b, c, n)) Keep(o, d, t, p, _Collider, ref _fBest, ref _Hit);
			}
			foreach (Vector3 pV in new[] { a, b, c })
			{
				Vector3 m = o - pV;
				float fB = Vector3.Dot(m, d), fDisc = fB * fB - (m.sqrMagnitude - r * r);
				if (fDisc >= 0) Keep(o, d, -fB - Mathf.Sqrt(fDisc), pV, _Collider, ref _fBest, ref _Hit);
			}
		}

		// The side of the capsule around an edge.
		static void SweepEdge(Vector3 o, Vector3 d, float r, Vector3 p0, Vector3 p1, Collider _Collider, ref float _fBest, ref RaycastHit _Hit)
		{
			Vector3 e = p1 - p0, m = o - p0;
			float ee = Vector3.Dot(e, e), ed = Vector3.Dot(e, d), em = Vector3.Dot(e, m);
			float fA = ee - ed * ed, fB = ee * Vector3.Dot(m, d) - em * ed, fC = ee * m.sqrMagnitude - em * em - r * r * ee;
			float fDisc = fB * fB - fA * fC;
			if (fA < 1e-8f || fDisc < 0) return;
			float t = (-fB - Mathf.Sqrt(fDisc)) / fA, u = (em + ed * t) / ee;
			if (u >= 0 && u <= 1) Keep(o, d, t, p0 + e * u, _Collider, ref _fBest, ref _Hit);
		}

		static bool Inside(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 n)
		{
			return Vector3.Dot(Vector3.Cross(b - a, p - a), n) >= 0 && Vector3.Dot(Vector3.Cross(c - b, p - b), n) >= 0 && Vector3.Dot(Vector3.Cross(a - c, p - c), n) >= 0;
		}

		static float DistanceSq(Vector3 o, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 n = Vector3.Cross(b - a, c - a).normalized;
			float s = Vector3.Dot(o - a, n);
			if (n != Vector3.zero && Inside(o - n * s, a, b, c, n)) return s * s;
			return Mathf.Min(SegmentSq(o, a, b), Mathf.Min(SegmentSq(o, b, c), SegmentSq(o, c, a)));
		}

		static float SegmentSq(Vector3 o, Vector3 a, Vector3 b)
		{
			Vector3 e = b - a;
			float ee = Vector3.Dot(e, e);
			return (a + e * (ee > 0 ? Mathf.Clamp01(Vector3.Dot(o - a, e) / ee) : 0) - o).sqrMagnitude;
		}
	}
}
