/*
 * Serializable texture tiling settings with an enable flag and a running tiling value.
 */
using UnityEngine;

[System.Serializable]
public class UVGenInfo
{
    public bool Enabled;
    public Vector2 Tiling = new Vector2(1, 1);

    public Vector2 CurrentTiling = new Vector2(0, 1);
}
