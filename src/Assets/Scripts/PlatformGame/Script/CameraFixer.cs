/*
 * Restarts the camera object's bonus or death clip through AnimUtil.StopAndPlay.
 */
using UnityEngine;

public class CameraFixer : MonoBehaviour
{
	public void PlayBonusAnim()
	{
		AnimUtil.StopAndPlay(gameObject, "Camera_Bonus");
	}

	public void PlayDeathAnim()
	{
		AnimUtil.StopAndPlay(gameObject, "Camera_Death");
	}
}
