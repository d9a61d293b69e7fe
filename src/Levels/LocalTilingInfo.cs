/*
 * Plain holder for a flip flag, two tiling vectors and a multiplier.
 */
using UnityEngine;

public class LocalTilingInfo {
	public bool bFlip = false;
	public Vector2 vCurTiling1 = new Vector2 (0, 1f);
	public Vector2 vCurTiling2 = new Vector2 (0, 1f);
	public Vector2 vMultiplier = new Vector2 (1, 1);
}
