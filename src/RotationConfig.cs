/*
 * Asset wrapping a list of effect configs, the form AutoRotator.StartRotation accepts.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RotationConfig", menuName = "RotationConfig")]
public class RotationConfig : ScriptableObject
{
    public List<AutoEffectConfig> Rotations;
}
