/*
 * Integer extensions that raise min by step once per uplevel levels and cap the result at max.
 * Integer division truncates, and an uplevel of 0 throws.
 */
using UnityEngine;

public static class Converter
{
    public static int GetCurrentValueInRange(this int min, int max, int step, int uplevel, int currentLevel)
    {
        int percent = min;
        int lvl = currentLevel / uplevel;

        if (percent + lvl * step < max)
        {
            percent += (lvl * step);
        }
        else
        {
            percent = max;
        }

        return percent;
    }

    /// <summary>
    /// Counts from startLevel: min 10, step 5, uplevel 3, level 8 and start 2 give 10 + (6 / 3) * 5
    /// = 20. A level below startLevel gives a value under min.
    /// </summary>
    public static int GetCurrentValueInRange(this int min, int max, int step, int uplevel, int currentLevel, int startLevel)
    {
        int percent = min;
        int lvl = (currentLevel - startLevel) / uplevel;

        if (percent + lvl * step < max)
        {
            percent += (lvl * step);
        }
        else
        {
            percent = max;
        }

        return percent;
    }
}
