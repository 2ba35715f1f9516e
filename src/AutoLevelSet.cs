/*
 * Builds a randomized Level for one level number from tuning data. The ring count comes from the
 * rows that GameManager's ExcelReader loaded. Each ring's segment count, complexity percent,
 * speed, rotation effects and booster flag come from the AutoLevelConfig. SetLevel is the entry
 * point: it picks a segment count per ring, then passes it to Complexity, GetSpeed and
 * CheckForBooster. Those methods look up the entry for that segment count and scale its range with
 * the level through GetCurrentValueInRange. Both inputs are set in the constructor and only read
 * afterwards, so repeated SetLevel calls give the same ring count with newly rolled rings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class provide wrapper for start, end complexity 
/// </summary>
public class AutoLevelSet
{
    /// <summary>
    /// Tuning tables read by every selection method below; nothing in this class writes to them.
    /// </summary>
    private AutoLevelConfig m_levelConfig;
    /// <summary>
    /// Level number compared against every StartLevel field and used to ramp each ranged value.
    /// </summary>
    private int m_currentLevel;

    public AutoLevelSet(int currentLevel, AutoLevelConfig levelConfig)
    {
        m_levelConfig = levelConfig;
        m_currentLevel = currentLevel;
    }

    /// <summary>
    /// Each ring gets its own RotationConfig instance and its own newly filtered effect list.
    /// GetRingsCount runs again on every loop test but returns the same value, because it only
    /// reads the loaded rows.
    /// </summary>
    public Level SetLevel()
    {
        Level level = new Level();
        level.Rings = new List<Ring>();

        for (int i = 0; i < GetRingsCount(); i++)
        {
            // The segment count is rolled once per ring and reused, so complexity, speed and
            // booster all follow the count stored in SegmentsCount.
            var segCount = GetSegmentsCount(i);
            level.Rings.Add(new Ring());
            level.Rings[i].SegmentsCount = segCount;
            level.Rings[i].SectionsComplexity = new SectionsComplexity();
            level.Rings[i].SectionsComplexity.Percent = Complexity(segCount);
            level.Rings[i].Speed = GetSpeed(segCount);
            level.Rings[i].RotationComplexity = ScriptableObject.CreateInstance<RotationConfig>();
            level.Rings[i].RotationComplexity.Rotations = GetRotations();
            level.Rings[i].HasBooster = CheckForBooster(segCount);
        }

        return level;
    }

    /// <summary>
    /// Returns the largest RingsCount among rows whose StartLevel is at most m_currentLevel + 1,
    /// starting from the first row's value. For rows (1,3), (5,4), (10,6) at level 6, the last row
    /// is skipped because 9 &gt; 6, so the result is 4. An empty list throws at index 0.
    /// </summary>
    private int GetRingsCount()
    {
        int ringsCount = GameManager.Instance.ExcelReader.ExcelDataList[0].RingsCount;

        foreach (var el in GameManager.Instance.ExcelReader.ExcelDataList)
        {
            if (el.StartLevel - 1 <= m_currentLevel && ringsCount <= el.RingsCount)
            {
                ringsCount = el.RingsCount;
            }
        }

        return ringsCount;
    }

    /// <summary>
    /// A section whose StartLevel and StartRing match this level and ring exactly is returned at
    /// once. Sections from earlier levels slide down one ring every LevelOffset levels, computed in
    /// float. For example, StartRing 5, StartLevel 2 and LevelOffset 2 at level 6 give res = 5 - 4
    /// / 2 = 3, so ring 3 returns that section directly.
    /// </summary>
    private SegmentsCount GetSegmentsCount(int currentRing)
    {
        SegmentsCount segCount = SegmentsCount.Two;
        List<SegmentsCount> list = new List<SegmentsCount>();

        foreach (AutoSections s in m_levelConfig.SectionCount.Sections)
        {
            if (s.StartLevel == m_currentLevel && s.StartRing == currentRing)
            {
                return s.SegmentsCount;
            }

            if (s.StartLevel < m_currentLevel)
            {
                float res = s.StartRing - ((float)(m_currentLevel - s.StartLevel) / s.LevelOffset);

                if (res == currentRing)
                {
                    return s.SegmentsCount;
                }

                // A slid section that is not an exact match becomes a candidate when res is
                // negative, or when res is non-negative and res % 4 is below currentRing % 4. res
                // 1.5 qualifies for ring 2, but res 3 does not qualify for ring 4, because 3 is
                // not below 0. Candidates keep the order of Sections.
                if (res < currentRing || res % 4 < currentRing % 4)
                {
                    if (res >= 0)
                    {
                        if (res % 4 < currentRing % 4)
                        {
                            list.Add(s.SegmentsCount);
                        }
                    }
                    else
                    {
                        list.Add(s.SegmentsCount);
                    }
                }
            }
        }

        // One candidate is taken as is. For two to seven candidates, a single Random.value is
        // compared against cumulative percent thresholds in SegmentsPercents[count - 2]. No
        // candidates, or more than seven, falls through to Two.
        if (list.Count == 1)
        {
            return list[0];
        }
        else if (list.Count == 2)
        {
            return list[UnityEngine.Random.value < m_levelConfig.SegmentsPercents[0].Percent[0] / 100f ? 0 : 1];
        }
        else if (list.Count == 3)
        {
            float randForFirst = UnityEngine.Random.value;

            // The first candidate can only be chosen below level 25; from level 25 on, a roll
            // under its threshold drops to the next check. With Percent {30, 70}, a roll of 0.5
            // picks list[1] and 0.8 picks list[2]. A roll of 0.2 picks list[0] at level 10 but
            // list[1] at level 30.
            if (randForFirst <= m_levelConfig.SegmentsPercents[1].Percent[0] / 100f && m_currentLevel < 25)
            {
                return list[0];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[1].Percent[1] / 100f)
            {
                return list[1];
            }
            else
            {
                return list[2];
            }
        }
        else if (list.Count == 4)
        {
            float randForFirst = UnityEngine.Random.value;

            if (randForFirst <= m_levelConfig.SegmentsPercents[2].Percent[0] / 100f && m_currentLevel < 25)
            {
                return list[0];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[2].Percent[1] / 100f)
            {
                return list[1];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[2].Percent[2] / 100f)
            {
                return list[2];
            }
            else
            {
                return list[3];
            }
        }
        else if (list.Count == 5)
        {
            float randForFirst = UnityEngine.Random.value;

            if (randForFirst <= m_levelConfig.SegmentsPercents[3].Percent[0] / 100f && m_currentLevel < 25)
            {
                return list[0];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[3].Percent[1] / 100f)
            {
                return list[1];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[3].Percent[2] / 100f)
            {
                return list[2];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[3].Percent[3] / 100f)
            {
                return list[3];
            }
            else
            {
                return list[4];
            }
        }
        else if (list.Count == 6)
        {
            float randForFirst = UnityEngine.Random.value;

            if (randForFirst <= m_levelConfig.SegmentsPercents[4].Percent[0] / 100f && m_currentLevel < 25)
            {
                return list[0];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[4].Percent[1] / 100f)
            {
                return list[1];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[4].Percent[2] / 100f)
            {
                return list[2];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[4].Percent[3] / 100f)
            {
                return list[3];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[4].Percent[4] / 100f)
            {
                return list[4];
            }
            else
            {
                return list[5];
            }
        }
        else if (list.Count == 7)
        {
            float randForFirst = UnityEngine.Random.value;

            if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[0] / 100f && m_currentLevel < 25)
            {
                return list[0];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[1] / 100f)
            {
                return list[1];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[2] / 100f)
            {
                return list[2];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[3] / 100f)
            {
                return list[3];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[4] / 100f)
            {
                return list[4];
            }
            else if (randForFirst <= m_levelConfig.SegmentsPercents[5].Percent[5] / 100f)
            {
                return list[5];
            }
            else
            {
                return list[6];
            }
        }

        return segCount;
    }

    /// <summary>
    /// Uses the first SectionConfig entry with this segment count and rolls from Min up to the
    /// level-ramped cap. Integer Random.Range excludes the upper bound, so Min 10 with cap 20
    /// yields 10 to 19, and equal bounds yield Min. If no entry matches, the result is 0.
    /// </summary>
    private int Complexity(SegmentsCount segment)
    {
        int percent = 0;

        for(int i = 0; i < m_levelConfig.SectionConfig.Count; i++)
        {
            if (m_levelConfig.SectionConfig[i].SegmentsCount == segment)
            {
                percent = Random.Range(m_levelConfig.SectionConfig[i].Min, GetPercent(m_levelConfig.SectionConfig[i].Min, m_levelConfig.SectionConfig[i].Max, m_levelConfig.SectionConfig[i].Step, m_levelConfig.SectionConfig[i].UpOffstep, m_levelConfig.SectionConfig[i].StartLevel));
                break;
            }
        }

        return percent;
    }

    private int GetPercent(int min, int max, int step, int up, int startLevel)
    {
        return min.GetCurrentValueInRange(max, step, up, m_currentLevel, startLevel);
    }

    /// <summary>
    /// Falls back to 150 when no Speeds entry matches. Otherwise it rolls as Complexity does, from
    /// Min up to the ramped cap with the upper bound excluded.
    /// </summary>
    private int GetSpeed(SegmentsCount segment)
    {
        int speed = 150;

        for (int i = 0; i < m_levelConfig.Speeds.Count; i++)
        {
            if (m_levelConfig.Speeds[i].SegmentCount == segment)
            {
                speed = m_levelConfig.Speeds[i].Min;

                return Random.Range(speed, speed.GetCurrentValueInRange(m_levelConfig.Speeds[i].Max, m_levelConfig.Speeds[i].Step, m_levelConfig.Speeds[i].UpLevel, m_currentLevel, m_levelConfig.Speeds[i].StartLevel));
            }
        }

        return speed;
    }

    /// <summary>
    /// Collects every effect whose StartLevel has been reached, in config order, into a new list on
    /// each call.
    /// </summary>
    private List<AutoEffectConfig> GetRotations()
    {
        List<AutoEffectConfig> list = new List<AutoEffectConfig>();

        for (int i = 0; i < m_levelConfig.EffectConfig.Count; i++)
        {
            if(m_levelConfig.EffectConfig[i].StartLevel <= m_currentLevel)
            {
                list.Add(m_levelConfig.EffectConfig[i]);
            }
        }

        return list;
    }

    /// <summary>
    /// Only the first unlocked entry for this segment count is rolled. Random.Range(0, 100) yields
    /// 0 to 99 and the test is &lt;=, so a ramped chance of 30 passes on 31 of 100 values, and 99
    /// or more always passes.
    /// </summary>
    private bool CheckForBooster(SegmentsCount segment)
    {
        for(int i = 0; i < m_levelConfig.Boosters.Count; i++)
        {
            if(m_levelConfig.Boosters[i].SegmentsCount == segment && m_currentLevel >= m_levelConfig.Boosters[i].StartLevel)
            {
                return UnityEngine.Random.Range(0, 100) <= (m_levelConfig.Boosters[i].Min.GetCurrentValueInRange(m_levelConfig.Boosters[i].Max, m_levelConfig.Boosters[i].Step, m_levelConfig.Boosters[i].UpOffstep, m_currentLevel, m_levelConfig.Boosters[i].StartLevel));
            }
        }

        return false;
    }

}
