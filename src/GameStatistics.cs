/*
 * Level and BestScore persist through PlayerPrefs with a default of 0, while Score and WinSession
 * live only in memory. The Score setter stores the value before notifying ActionManager, so
 * handlers read the new value.
 */
using UnityEngine;

public static class GameStatistics
{
	private static int m_score;

	public static int Level
	{
		get
		{
			return PlayerPrefs.GetInt("Level", 0);
		}
		set
		{
			PlayerPrefs.SetInt("Level", value);
		}
	}

	public static int Score
	{
		get
		{
			return m_score;
		}

		set
		{
			m_score = value;
			ActionManager.OnScoreUpdate();
		}
	}

    public static int BestScore
    {
        get
        {
            return PlayerPrefs.GetInt("BestScore", 0);
        }
        set
        {
            PlayerPrefs.SetInt("BestScore", value);
        }
    }

	public static int WinSession { get; set; }
}
