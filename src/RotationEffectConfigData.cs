/*
 * Asset of effect tuning rows. AutoRotator picks a row by level tier, and the boost speeds are
 * used only for boost effects.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EffectConfigData", menuName ="EffectConfigData")]
public class RotationEffectConfigData : ScriptableObject
{
    public List<RotationEffectSettingData> Settings;
}

[System.Serializable]
public class RotationEffectSettingData
{
    public float MinSimpleTime;
    public float MaxSimpleTime;
    public float Speed;
    public float Delay;

    public int BoostMinSpeed;
    public int BoostMaxSpeed;
}
