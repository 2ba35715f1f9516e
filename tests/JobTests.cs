using Xunit;

public class JobTests
{
    [Fact]
    public void LaunchLoadsSettingsAndLevelAndShowsTheMenu()
    {
        UnityEngine.PlayerPrefs.DeleteAll();
        GameStatistics.Level = 2;
        GameStatistics.BestScore = 7;
        UnityEngine.PlayerPrefs.SetInt("SoundEnabled", 0);
        var play = new Play(keepPrefs: true);
        var screen = play.Do();
        Assert.StartsWith("[Menu] TAP TO START | RINGS | BEST 7", screen);
        Assert.Contains("Sound off", screen);
        Assert.Equal(4, play.Game.TotalRings);
        Assert.Contains("[analytics] Initialize", play.Log());
        Assert.Equal("LEVEL 3", ((UnityEngine.UI.Text)Scene.Get(play.Scene.Ui, "m_levelText")).text);
    }
}
