/*
 * Inspector-editable data for automatic level generation: a ScriptableObject asset holding tables
 * keyed by segment count for sections, speeds and boosters, plus rotation-effect configs and
 * segment percentages. It has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AutoLevel", menuName = "AutoLevel")]
public class AutoLevelConfig : ScriptableObject
{
    public AutoSectionCount SectionCount;
    public List<AutoSectionConfig> SectionConfig;
    public List<AutoEffectConfig> EffectConfig;
    public List<AutoSpeed> Speeds;
    public List<AutoBoosterConfig> Boosters;

    public SegmentsPercent[] SegmentsPercents;
}

[System.Serializable]
public class SegmentsPercent
{
    public float[] Percent;
}

[System.Serializable]
public class AutoRings
{
	public int RingsCount;
	public int StartLevel;
}

[System.Serializable]
public class AutoSectionCount
{
	public AutoSections[] Sections;
}

[System.Serializable]
public class AutoSections
{
	public SegmentsCount SegmentsCount;
    public int StartLevel;
    public int StartRing;
    public int LevelOffset;
}

[System.Serializable]
public class AutoSectionConfig
{
    public SegmentsCount SegmentsCount;

    public int Min;
    public int Max;
    public int Step;
    public int UpOffstep;
    public int StartLevel;
}

[System.Serializable]
public class AutoSpeed
{
    public SegmentsCount SegmentCount;
    public int Min;
    public int Max;
    public int Step;
    public int UpLevel;
    public int StartLevel;
}

/// <summary>
/// Read by AutoRotator.GetEffects, where the settings tier is (level − StartLevel) / UpLevel in
/// integer division, capped at the last Settings index, so UpLevel must be nonzero. For example,
/// level 12, StartLevel 2 and UpLevel 5 give tier 2, and a row from 0 to 2 is then picked at
/// random.
/// </summary>
[System.Serializable]
public class AutoEffectConfig
{
    public RotationEffects RotationEffects;
    public int StartLevel;
    public int UpLevel;

    public RotationEffectConfigData effectConfig;
}

[System.Serializable]
public class AutoBoosterConfig
{
    public SegmentsCount SegmentsCount;
    public int Min;
    public int Max;
    public int Step;
    public int UpOffstep;
    public int StartLevel;
}
