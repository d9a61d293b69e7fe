/*
 * Rewinds the object's Animation, samples it, then plays the named clip.
 */
using UnityEngine;

public class AnimUtil {

	public static void StopAndPlay(GameObject _Obj, string _sAnimName) {
		Animation pAnimation = _Obj.animation;
		pAnimation.Rewind();
		pAnimation.Sample();
		pAnimation.Play(_sAnimName);
	}
}
