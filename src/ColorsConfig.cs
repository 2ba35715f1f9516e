/*
 * Asset holding colour data: a bottom and a top background colour, both white by default, and a
 * list of ring colours.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="ColorConfig", menuName = "ColorsConfig")]
public class ColorsConfig : ScriptableObject
{
    public Background BackGroundColors;
    public RingColors RingColorsList;

}

[System.Serializable]
public class Background
{
    public Color DownColorBack = Color.white;
    public Color UpColorBack = Color.white;
}

[System.Serializable]
public class RingColors
{
    public List<Color> m_ringColors = new List<Color>();
}
