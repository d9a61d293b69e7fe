/*
 * Pairs a scene object with the name of a clip to play.
 */
using UnityEngine;

[System.Serializable]
public class PlayAnimOnObj
{
    public GameObject Obj;

    public string Anim;
}
