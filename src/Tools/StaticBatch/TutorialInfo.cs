/*
 * Serializable tutorial entry: name, level position and index, and objects to animate.
 */
using UnityEngine;

[System.Serializable]
public class TutorialInfo
{
    public string m_Name;

    public float m_LevelPosition;

    public int m_LevelIndex = 10000;

    public PlayAnimOnObj[] m_Objects;

    [HideInInspector]
    public bool m_IsAlreadyShow;
}
