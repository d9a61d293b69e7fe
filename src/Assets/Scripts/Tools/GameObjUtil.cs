/*
 * Static helpers for Unity scene hierarchies: a depth-first walk that runs a callback on an object
 * and all its descendants, a climb to the topmost ancestor, and a scan that collects parentless
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjUtil {

	public delegate void CheckObj(GameObject _Obj);

	public static void PassAll(GameObject _Root, CheckObj _Check) {
		// A null callback makes the walk do nothing; each object is visited before its children.
		if (_Check == null) { return; }
		_Check(_Root);
		int iCount = _Root.transform.childCount;
		for(int i=0; i<iCount; ++i) {
			PassAll(_Root.transform.GetChild(i).gameObject,_Check);
		}
	}

	public static GameObject GetParentRoot(GameObject _Obj) {
		Transform pTransform = _Obj.transform;
		while(pTransform.parent!=null) {
			pTransform = pTransform.parent;
		}
		return pTransform.gameObject;
	}

	public static GameObject[] GetAllRootObjects() {
		GameObject[] aList = MonoBehaviour.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		List<GameObject> aRootList = new List<GameObject>();
		foreach(GameObject pObj in aList) {
			if(pObj.transform.parent == null) {
				aRootList.Add(pObj);
			}
		}
		return aRootList.ToArray();
	}
}
