/*
 * Serializable per-wall mesh generation settings: material, optional vertex color, and two
 * optional texture-coordinate channels, each with its own tiling.
 */
using UnityEngine;

[System.Serializable]
public class WallInfo
{
    public WallInfo(string name)
    {
        m_Name = name;
    }

    public string m_Name;
    public Material m_Material;
    public bool m_GenVertexColor;
    public Color m_VertexColor = new Color(1, 1, 1, 1);
    public bool m_LocalSpaceTexCoords;
    public bool m_GenTexCoord1;
    public bool m_GenTexCoord2;
    public Vector2 m_Tiling1 = new Vector2(1, 1);
    public Vector2 m_Tiling2 = new Vector2(1, 1);

    /// <summary>
    /// Hidden from the Inspector but still serialized, since the field is public.
    /// </summary>
    [HideInInspector]
    public Vector2 m_CurrentTiling1 = new Vector2(0, 1);

    [HideInInspector]
    public Vector2 m_CurrentTiling2 = new Vector2(0, 1);
}
