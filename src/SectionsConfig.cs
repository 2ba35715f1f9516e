/*
 * Asset holding a single percentage-of-completed value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SectionsConfig", menuName = "SectionsConfig")]
public class SectionsConfig : ScriptableObject
{
    public int PercentsOfCompleted;
}
