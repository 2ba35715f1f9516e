/*
 * Each test builds a Play over the example scene, drives it with text commands such as tap, wait,
 * click, level and autoplayer, and checks the returned screen text, the group string, the log,
 * PlayerPrefs and GameStatistics. Do runs its commands in order and returns the screen, and Until
 * repeats its commands until the condition holds. Field reads private members by name, so renaming
 * one of those fields in the game breaks these tests. In the group string, '#' marks a lit group
 * and '.' an unlit one. Passing keepPrefs lets a Play start from the PlayerPrefs left by the test
 * or by an earlier Play.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the game, played through the example's scene with the README's commands.
public class JobTests
{
    [Fact]
    public void LaunchLoadsSettingsAndLevelAndShowsTheMenu()
    {
        // Prefs are cleared first so that only the values set below are loaded: stored level 2
        // must show as LEVEL 3 with 4 rings, and SoundEnabled 0 must turn the audio effect off.
        PlayerPrefs.DeleteAll();
        GameStatistics.Level = 2;
        GameStatistics.BestScore = 7;
        PlayerPrefs.SetInt("SoundEnabled", 0);
        var play = new Play(keepPrefs: true);
        var screen = play.Do();
        Assert.StartsWith("[Menu] TAP TO START | RINGS | BEST 7", screen);
        Assert.Contains("Sound off", screen);
        Assert.False(Effects.EffectManager.Instance.IsOn(Effects.EffectType.Audio));
        Assert.Equal(4, play.Game.TotalRings);
        Assert.Equal("LEVEL 3", play.Field<Text>(play.Scene.Ui, "m_levelText").text);
        Assert.Contains("[analytics] Initialize", play.Log());
    }

    [Fact]
    public void TapStartsTheGameWithAFirstShot()
    {
        // The first tap both leaves the menu and fires, so exactly one group is already lit
        // afterwards.
        var play = new Play();
        Assert.Equal(UiState.Menu, play.State);
        play.Do("tap");
        Assert.Equal(UiState.Game, play.State);
        Assert.Equal(1, play.Groups.Count(g => g == '#'));
    }

    [Fact]
    public void ShotLightsAGroupScoresAndComesBack()
    {
        // Each tap lights one more group and adds one point, and the player is back at its start
        // position after each shot: two taps on the four-group first ring give "##.." and score 2.
        var play = new Play();
        play.Do("tap");
        var player = play.Field<GameObject>(play.Game, "m_playerObject");
        var start = play.Field<Transform>(play.Game, "m_startPosition");
        Assert.True(player.activeSelf);
        Assert.Equal(start.position, player.transform.position);
        Assert.Equal(1, GameStatistics.Score);
        play.Do("tap");
        Assert.Equal("##..", play.Groups);
        Assert.Equal(2, GameStatistics.Score);
    }

    [Fact]
    public void CompletedRingBringsTheNextAndMovesTheProgress()
    {
        var play = new Play();
        // 0.33 is one finished ring out of three, the same three marks that level 0 shows in
        // ProgressShowsItsStyle; the next ring has eight groups.
        play.Do("autoplayer on", "tap");
        play.Until(() => play.Game.CurrentRing == 1, "wait 0.5");
        Assert.Contains("progress: 0.33", play.Screen);
        Assert.Equal(8, play.Groups.Length);
        Assert.True(play.Scene.Rings[1].gameObject.activeSelf);
    }

    [Fact]
    public void FourRingsPutTheFloorDown()
    {
        // Level 4 is played until the floor changes and the fifth put-down ring shows, then one
        // more second lets every put-down ring appear, the fourth ring hide and the ninth show
        // with ten groups.
        var play = new Play(level: 4);
        play.Do("autoplayer on", "tap");
        play.Until(() => play.Game.CurrentFloor == 1 && play.Scene.PutDown.SolidRingsTemp[4].gameObject.activeSelf, "wait 0.5");
        play.Do("wait 1");
        Assert.True(play.Scene.PutDown.SolidRingsTemp.All(t => t.gameObject.activeSelf));
        Assert.False(play.Scene.Rings[3].gameObject.activeSelf);
        Assert.True(play.Scene.Rings[8].gameObject.activeSelf);
        Assert.Equal(10, play.Groups.Length);
        Assert.Contains("[sound] PutDownSound", play.Log());
    }

    [Fact]
    public void BoosterLightsTheWholeRing()
    {
        // Seed 10 at level 5 puts a '*' group on the first ring. Taps go on until the ring
        // changes, with a cap of 20; before holds the groups seen just before the last tap, so
        // more than one group not lit there shows that a single shot finished the ring.
        var play = new Play(seed: 10, level: 5);
        Assert.Contains("*", play.Groups);
        string before;
        int shots = 0;
        do
        {
            before = play.Groups;
            play.Do("tap");
        }
        while (play.Game.CurrentRing == 0 && play.State != UiState.Lost && ++shots < 20);
        Assert.Equal(1, play.Game.CurrentRing);
        Assert.True(before.Count(g => g != '#') > 1, before);
    }

    [Fact]
    public void WinLevelsUpWithTheMultiplier()
    {
        // The autoplayer wins level 1, which saves Level 1 and offers LEVEL 2. On the next level
        // the screen shows x2, so one tap adds 2 points instead of 1.
        var play = new Play();
        play.Do("autoplayer on", "tap");
        play.Until(() => play.State == UiState.Win, "wait 1");
        Assert.StartsWith("[Win] TAP TO NEXT LEVEL | COMPLETED | LEVEL 2", play.Screen);
        Assert.Equal(1, PlayerPrefs.GetInt("Level", 0));
        int score = GameStatistics.Score;
        play.Do("autoplayer off", "tap");
        Assert.Equal(UiState.Game, play.State);
        Assert.Contains("x2", play.Screen);
        play.Do("tap");
        Assert.Equal(score + 2, GameStatistics.Score);
        Assert.Contains("[analytics] Start Level 1", play.Log());
    }

    [Fact]
    public void LossRestartsAndPlaysAgain()
    {
        // Without taps the run is lost. The first tap resets score and groups to "....", and the
        // second starts play with one lit group.
        var play = new Play();
        play.Until(() => play.State == UiState.Lost);
        Assert.StartsWith("[Lost] TAP TO RESTART", play.Screen);
        play.Do("tap");
        Assert.Equal(UiState.PlayAgain, play.State);
        Assert.Equal(0, GameStatistics.Score);
        Assert.Equal("....", play.Groups);
        play.Do("tap");
        Assert.Equal(UiState.Game, play.State);
        Assert.Equal("#", play.Groups.Replace(".", ""));
    }

    [Fact]
    public void SecondChanceContinuesOnWatchAndRestartsOnSkipOrTimeOut()
    {
        // With ads on, a loss opens the reward menu showing 4. Watching continues with the same
        // groups and an active player; the second time, waiting 5 s runs the timer out to
        // PlayAgain; the third time, skip goes there at once.
        var play = new Play();
        var menu = play.Field<GameObject>(play.Scene.Ui, "m_rewardMenu");
        play.Do("ads on");
        play.Until(() => menu.activeSelf);
        string groups = play.Groups;
        Assert.Contains("WATCH AD TO CONTINUE | 4", play.Screen);
        play.Do("click watch");
        Assert.Contains("[ads] ShowRewardAd", play.Log());
        Assert.False(menu.activeSelf);
        play.Do("wait 1");
        Assert.Equal(groups, play.Groups);
        Assert.True(play.Field<GameObject>(play.Game, "m_playerObject").activeSelf);
        play.Until(() => menu.activeSelf);
        play.Do("wait 5");
        Assert.Equal(UiState.PlayAgain, play.State);
        play.Do("tap");
        play.Until(() => menu.activeSelf);
        play.Do("click skip");
        Assert.Equal(UiState.PlayAgain, play.State);
        Assert.False(menu.activeSelf);
    }

    [Fact]
    public void BestScoreIsKeptAsANewRecordAcrossRunsAndOnQuit()
    {
        // A lost first run sets a best above zero and shows NEW RECORD. A new Play keeps it, and
        // Engine.Quit must store the higher score reached by the autoplayer as the new best.
        var play = new Play();
        play.Until(() => play.State == UiState.Lost);
        int best = GameStatistics.BestScore;
        Assert.True(best > 0);
        Assert.Contains("| NEW RECORD", play.Screen);
        play = new Play(keepPrefs: true);
        Assert.Contains("BEST " + best, play.Screen);
        play.Do("autoplayer on", "tap", "wait 3");
        int score = GameStatistics.Score;
        Assert.True(score > best);
        Engine.Quit();
        Assert.Equal(score, GameStatistics.BestScore);
    }

    [Fact]
    public void SettingsShowHideAndSwitchMusicSoundAndVibration()
    {
        // Each of the three switches saves 0, so the three prefs sum to 0. With settings hidden,
        // taps must log no sound or haptics, and clicking the hidden sound button is refused. A
        // new Play starts with sound off, so one click turns it back on.
        var play = new Play();
        Assert.Contains("settings shown", play.Do("click settings"));
        var screen = play.Do("click music", "click sound", "click vibro");
        Assert.Contains("Music off, Sound off, Vibro off", screen);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1) + PlayerPrefs.GetInt("MusicEnabled", 1) + PlayerPrefs.GetInt("VibroEnabled", 1));
        Assert.Contains("settings hidden", play.Do("click settings"));
        play.Log();
        play.Do("tap", "tap");
        var log = play.Log();
        Assert.DoesNotContain("[sound]", log);
        Assert.DoesNotContain("[taptic]", log);
        play.Do("click sound");
        Assert.Contains("button not shown: sound", play.Log());
        Assert.False(play.Game.SoundEnabled);
        play = new Play(keepPrefs: true);
        play.Do("click settings", "click sound", "tap");
        Assert.Contains("[sound]", play.Log());
    }

    [Fact]
    public void RingSpinsWithBoostChangeOfDirectionAndDelay()
    {
        // Seed 16 at level 3 gives the rotator three effects. Thirty seconds in 0.1 s steps must
        // show a stop at speed 0, a speed above the base and both directions.
        var play = new Play(seed: 16, level: 3);
        var rotator = play.Field<AutoRotator>(play.Game, "m_autoRotator");
        Assert.Equal(3, play.Field<System.Collections.IList>(rotator, "m_effectsToPlay").Count);
        float baseSpeed = play.Field<float>(rotator, "m_baseSpeed");
        var speeds = new System.Collections.Generic.List<float>();
        var directions = new System.Collections.Generic.HashSet<int>();
        for (int i = 0; i < 300; i++)
        {
            play.Do("wait 0.1");
            speeds.Add(play.Field<float>(rotator, "m_speed"));
            directions.Add(play.Field<int>(rotator, "m_direction"));
        }
        Assert.Contains(0f, speeds);
        Assert.Contains(speeds, s => s > baseSpeed);
        Assert.Equal(2, directions.Count);
    }

    [Fact]
    public void LevelIsGeneratedFromTheData()
    {
        // Level 9 must have six rings with three rotations each, at least one ring of 12, 6 or 10
        // segments, and speeds from 60 to 170; the first ring's segment count sets how many groups
        // are shown.
        var play = new Play(level: 9);
        var level = play.Field<Level>(play.Game, "m_autoLevel");
        Assert.Equal(6, level.Rings.Count);
        Assert.All(level.Rings, r => Assert.Equal(3, r.RotationComplexity.Rotations.Count));
        Assert.Contains(level.Rings, r => r.SegmentsCount == SegmentsCount.Twelve || r.SegmentsCount == SegmentsCount.Six || r.SegmentsCount == SegmentsCount.Ten);
        Assert.All(level.Rings, r => Assert.InRange(r.Speed, 60, 170));
        Assert.Equal((int)level.Rings[0].SegmentsCount, play.Groups.Length);
    }

    [Fact]
    public void ColourSchemesFollowTheSliderOrTheLevel()
    {
        // "color 2" applies colour config 2 with the slider on, and the rings take its colours.
        // After "randomcolor on", level 1 turns the slider off and takes its colours from config
        // 1.
        var play = new Play();
        var slider = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_2");
        var screen = play.Do("color 2");
        Assert.Contains($"background {slider.BackGroundColors.DownColorBack} to {slider.BackGroundColors.UpColorBack}, slider on", screen);
        Assert.Equal(slider.RingColorsList.m_ringColors, play.Game.RingsMaterials.Select(m => m.color));
        play.Do("level 1");
        Assert.Contains(play.Game.CylinderMaterial.color, slider.RingColorsList.m_ringColors);
        Assert.Contains("slider off", play.Do("randomcolor on", "level 1"));
        var level = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_1");
        Assert.Contains(play.Game.CylinderMaterial.color, level.RingColorsList.m_ringColors);
    }

    [Fact]
    public void LevelJumpsFromTheDebugFieldAndIgnoresText()
    {
        // "level 5" stores 5, shows LEVEL 6 and builds 5 rings; text that is not a number must
        // leave the level as it was and log no exception.
        var play = new Play();
        play.Do("level 5");
        Assert.Equal(5, GameStatistics.Level);
        Assert.Contains("LEVEL 6", play.Screen);
        Assert.Equal(5, play.Game.TotalRings);
        play.Log();
        play.Do("level abc");
        Assert.DoesNotContain("Exception", play.Log());
        Assert.Equal(5, GameStatistics.Level);
    }

    [Fact]
    public void AutoplayerShootsOnlyAtUnlitGroups()
    {
        // The autoplayer must leave the game by winning, never by losing.
        var play = new Play();
        play.Do("autoplayer on", "tap");
        play.Until(() => play.State != UiState.Game, "wait 1");
        Assert.Equal(UiState.Win, play.State);
    }

    [Fact]
    public void OutlineAndBackgroundSwitch()
    {
        // Both switches report on the screen, and bg off also disables the background plane's
        // renderer.
        var play = new Play();
        var screen = play.Do("outline off", "bg off");
        Assert.Contains("outline off, bg off", screen);
        Assert.False(play.Field<GameObject>(play.Game, "m_bgPlane").GetComponent<MeshRenderer>().enabled);
        Assert.Contains("outline on, bg on", play.Do("outline on", "bg on"));
    }

    [Fact]
    public void FpsLabelIsDrawn()
    {
        // The label text pads 60 with a leading space.
        Assert.EndsWith("label:  60 fps", new Play().Screen);
    }

    [Fact]
    public void BackgroundBlendsToTheNextScheme()
    {
        // Right after the level change, the background colour must lie between the old and the new
        // scheme; after 0.2 s it has reached the new one. The changer's texture must hold exactly
        // its Colors.
        var play = new Play();
        var next = Resources.Load<ColorsConfig>("Configs/Colors/ColorConfig_1").BackGroundColors.UpColorBack;
        var from = play.Scene.BackgroundMaterial.GetColor("_Color");
        play.Do("level 1");
        var middle = play.Scene.BackgroundMaterial.GetColor("_Color");
        Assert.NotEqual(from, middle);
        Assert.NotEqual(next, middle);
        play.Do("wait 0.2");
        Assert.Equal(next, play.Scene.BackgroundMaterial.GetColor("_Color"));
        var texture = (Texture2D)play.Field<Material>(play.Scene.Decoration.GetComponent<TextureColorChanger>(), "m_material").mainTexture;
        Assert.Equal(play.Scene.Decoration.GetComponent<TextureColorChanger>().Colors, texture.GetPixels());
    }

    [Fact]
    public void RotatorSpinsWithItsSetting()
    {
        // Seed 3 makes the decoration turn over 10 s, with more than ten distinct speeds sampled
        // and 30 among them.
        var play = new Play(seed: 3);
        var rotator = play.Scene.Decoration.GetComponent<Rotator>();
        var speeds = new System.Collections.Generic.HashSet<float>();
        var turned = play.Scene.Decoration.rotation;
        for (int i = 0; i < 100; i++)
        {
            play.Do("wait 0.1");
            speeds.Add(play.Field<float>(rotator, "m_speed"));
        }
        Assert.NotEqual(turned, play.Scene.Decoration.rotation);
        Assert.Contains(30f, speeds);
        Assert.True(speeds.Count > 10);
    }

    [Fact]
    public void ScalerShrinksTheCopiesAndRestores()
    {
        // The scale coroutine is started by hand. After 0.1 s the main rings are hidden and the
        // copies have shrunk to 0.8–0.99; after 60 more frames the main rings return, the copies
        // are hidden and reset to scale one, and the cylinder width stays within 0 to 1
        // throughout.
        var play = new Play();
        var scaler = play.Scene.Decoration.GetComponent<Scaler>();
        scaler.StartCoroutine(scaler.Scale());
        play.Do("wait 0.1");
        Assert.False(scaler.mainRings[0].gameObject.activeSelf);
        Assert.InRange(scaler.transforms[0].localScale.x, 0.8f, 0.99f);
        var widths = Enumerable.Range(0, 60).Select(frame => { Engine.Step(); return scaler.cilinder.localScale.x; }).ToList();
        Assert.All(widths, width => Assert.InRange(width, 0f, 1f));
        Assert.True(scaler.mainRings[0].gameObject.activeSelf);
        Assert.False(scaler.transforms[0].gameObject.activeSelf);
        Assert.Equal(Vector3.one, scaler.transforms[0].localScale);
    }

    [Theory]
    [InlineData("Rings", "progress: @..", "progress: o@.")]
    [InlineData("RingsWithNumbers", "progress: 1:@...", "progress: 1:o@..")]
    [InlineData("Rectangles", "progress: 0.00 0.00", "progress: 0.25 0.00")]
    public void ProgressShowsItsStyle(string style, string before, string after)
    {
        // Level 0 is used for Rings and level 4 for the other styles. The current mark must move
        // one place after the first ring, and the first Rectangles value goes from 0.00 to 0.25.
        var play = new Play(level: style == "Rings" ? 0 : 4, progress: style);
        Assert.Contains(before, play.Screen);
        play.Do("autoplayer on", "tap");
        play.Until(() => play.Game.CurrentRing == 1, "wait 0.5");
        Assert.Contains(after, play.Screen);
    }

    [Theory]
    [InlineData("OldEffect")]
    [InlineData("UpEffect")]
    [InlineData("ParticleEffect")]
    public void WinEffectStylesEndInTheWinScreen(string style)
    {
        // Every style must reach the win screen with an effect player created, and the first
        // ring's animation plays for every style except ParticleEffect.
        var play = new Play(winEffect: style);
        play.Do("autoplayer on", "tap");
        play.Until(() => play.State == UiState.Win, "wait 0.5");
        Assert.NotNull(play.Field<Effects.Player.EffectPlayer>(play.Field<Effects.Configs.EffectConfigComponent>(play.Game, "m_winGlobalEffectComponent"), "m_player"));
        Assert.Equal(style != "ParticleEffect", play.Scene.Rings[0].GetComponent<Animation>().IsPlaying(""));
    }

    [Fact]
    public void AdsShowABannerFromLevelTwoAndAnInterstitialAfterTwoLosses()
    {
        // The banner shows only from level 2. With ads on, the first skipped second chance shows
        // no interstitial; the second one does.
        var play = new Play(level: 1);
        Assert.DoesNotContain("[ads] ShowBanner", play.Log());
        play = new Play(level: 2);
        Assert.Contains("[ads] ShowBanner", play.Log());
        var menu = play.Field<GameObject>(play.Scene.Ui, "m_rewardMenu");
        play.Do("ads on");
        play.Until(() => menu.activeSelf);
        play.Do("click skip", "tap");
        Assert.DoesNotContain("ShowInterstitialAd", play.Log());
        play.Until(() => menu.activeSelf);
        play.Do("click skip");
        Assert.Contains("[ads] ShowInterstitialAd", play.Log());
    }
}
