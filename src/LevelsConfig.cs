/*
 * Hand-authored level data as an asset. Each level is a list of rings, and each ring has a section
 * percentage, a rotation config, a booster flag, a segment count defaulting to Four and a speed
 * defaulting to 200.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelsConfig", menuName = "LevelsConfig")]
public class LevelsConfig : ScriptableObject
{
    public Level[] Levels;

    [Space]
    public SectionsConfig sectionsCompility;
}

[System.Serializable]
public class Level
{
    public List<Ring> Rings = new List<Ring>();
}

[System.Serializable]
public class Ring
{
    public SectionsComplexity SectionsComplexity;
    public RotationConfig RotationComplexity;

    public bool HasBooster;

    public SegmentsCount SegmentsCount = SegmentsCount.Four;

    public int Speed = 200;
}

/// <summary>
/// Per-ring rotation tuning: a base speed, a random range for how long plain rotation lasts, and,
/// for each of the boost, direction-change and stop effects, an enable flag with its own ramp speed
/// and delay.
/// </summary>
[System.Serializable]
public class RotationSetting
{
    [Header("Скорость обычного вращения")]
    public float Speed;

    [Space]
    [Header("Время которое продолжается обычное вращение")]
    public float MinSimpleMoveTime;
    public float MaxSimpleMoveTime;

    [Space]
    [Header("Эффект смены скорости")]
    public bool IsBoost;
    public float BoostEffectSpeed;
    public float BoostEffectDelay;
    public float MinBoostSpeed;
    public float MaxBoostSpeed;

    [Space]
    [Header("Эффект смены направления")]
    public bool IsChangeDirection;
    public float ChangeDirectionEffectSpeed;
    public float ChangeDirectionEffectDelay;

    [Space]
    [Header("Эффект остановки")]
    public bool isDelayInMove;
    public float DelayEffectSpeed;
    public float DelayEffectDelay;
}

[System.Serializable]
public class SectionsComplexity
{
    public int Percent;
}
