/*
 * Enums for rotation direction, rotation effects and segment counts; each SegmentsCount member's
 * integer value equals the number it names.
 */
using System;
using UnityEngine;

[Serializable]
public enum RotationDirection
{
    Right,
    Left
}

public enum RotationEffects
{
    Boost,
    ChangeDirection,
    Delay
}


[Serializable]
public enum SegmentsCount
{
    Two = 2,
    Four = 4,
    Six = 6,
    Eight = 8,
    Ten = 10,
    Twelve = 12,
    Sixteen = 16,
    ThirtyTwo = 32
}
