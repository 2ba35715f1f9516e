/*
 * Exercises the game's rules one at a time: level generation from an AutoLevelConfig, CSV reading
 * by ExcelReader, ring groups and boosters, shot outcomes, auto-rotation effects, progress display
 * and best-score saving. Most tests first build a Play, which resets the engine, prefs, score and
 * random seed, so each test starts from a fresh scene. Config and Section build small configs in
 * code, so a test decides exactly which sections, speeds and boosters exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Gives empty lists for section settings, effects, speeds and boosters, so only what a test
    /// adds has any effect. SegmentsPercents is copied with ToArray, so a test that replaces an
    /// entry does not change the loaded asset.
    /// </summary>
    private static AutoLevelConfig Config(params AutoSections[] sections)
    {
        var config = ScriptableObject.CreateInstance<AutoLevelConfig>();
        config.SectionCount = new AutoSectionCount { Sections = sections };
        config.SectionConfig = new List<AutoSectionConfig>();
        config.EffectConfig = new List<AutoEffectConfig>();
        config.Speeds = new List<AutoSpeed>();
        config.Boosters = new List<AutoBoosterConfig>();
        config.SegmentsPercents = Resources.Load<AutoLevelConfig>("Configs/AutoLevel").SegmentsPercents.ToArray();
        return config;
    }

    /// <summary>
    /// StartRing defaults to 0 and LevelOffset to 1, so most callers pass only the count and start
    /// level.
    /// </summary>
    private static AutoSections Section(SegmentsCount count, int startLevel, int startRing = 0, int levelOffset = 1)
    {
        return new AutoSections { SegmentsCount = count, StartLevel = startLevel, StartRing = startRing, LevelOffset = levelOffset };
    }

    [Fact]
    public void RingsCountFollowsTheDataByLevel()
    {
        new Play();
        var config = Resources.Load<AutoLevelConfig>("Configs/AutoLevel");
        // Uses the shipped data: levels 0 and 1 give 3 rings, and levels 14 and 40 both give 8, so
        // the count stops growing past level 14.
        var counts = new[] { 0, 1, 2, 4, 7, 10, 14, 40 }.Select(level => new AutoLevelSet(level, config).SetLevel().Rings.Count);
        Assert.Equal(new[] { 3, 3, 4, 5, 6, 7, 8, 8 }, counts);
    }

    [Fact]
    public void SectionChoiceTakesTheOnlyCandidateAndReachesTheThirdOfFour()
    {
        new Play();
        // A Six section from ring 0 plus a Ten section starting at level 3 on ring 1: at level 3
        // only ring 1 is Ten and the rest stay Six.
        var one = new AutoLevelSet(3, Config(Section(SegmentsCount.Six, 0), Section(SegmentsCount.Ten, 3, 1))).SetLevel();
        Assert.Equal(new[] { SegmentsCount.Six, SegmentsCount.Ten, SegmentsCount.Six, SegmentsCount.Six }, one.Rings.Select(r => r.SegmentsCount));
        var four = Config(Section(SegmentsCount.Four, 0), Section(SegmentsCount.Six, 0), Section(SegmentsCount.Eight, 0), Section(SegmentsCount.Ten, 0));
        // With the third percent entry set to {0, 0, 100}, level 5 puts every ring on Eight, the
        // third of the four sections.
        four.SegmentsPercents[2] = new SegmentsPercent { Percent = new[] { 0f, 0f, 100f } };
        Assert.All(new AutoLevelSet(5, four).SetLevel().Rings, r => Assert.Equal(SegmentsCount.Eight, r.SegmentsCount));
        four.SegmentsPercents[2] = new SegmentsPercent { Percent = new[] { 100f, 100f, 100f } };
        Assert.All(new AutoLevelSet(30, four).SetLevel().Rings, r => Assert.Equal(SegmentsCount.Six, r.SegmentsCount));
        // With no sections at all, every ring falls back to Two.
        Assert.All(new AutoLevelSet(5, Config()).SetLevel().Rings, r => Assert.Equal(SegmentsCount.Two, r.SegmentsCount));
    }

    [Fact]
    public void PercentSpeedAndBoosterGrowWithTheLevelUpToTheirMaximum()
    {
        // Pins worked values for the arguments 50, 10, 2: level 4 gives 30, level 6 with an extra
        // 2 also gives 30, and level 40 with 0 is held at 50.
        Assert.Equal(30, 10.GetCurrentValueInRange(50, 10, 2, 4));
        Assert.Equal(30, 10.GetCurrentValueInRange(50, 10, 2, 6, 2));
        Assert.Equal(50, 10.GetCurrentValueInRange(50, 10, 2, 40, 0));
        new Play();
        var config = Config(Section(SegmentsCount.Four, 0));
        config.SectionConfig.Add(new AutoSectionConfig { SegmentsCount = SegmentsCount.Four, Min = 10, Max = 50, Step = 10, UpOffstep = 2 });
        config.Speeds.Add(new AutoSpeed { SegmentCount = SegmentsCount.Four, Min = 60, Max = 200, Step = 10, UpLevel = 2 });
        config.Boosters.Add(new AutoBoosterConfig { SegmentsCount = SegmentsCount.Four, Min = 100, Max = 100, UpOffstep = 1, StartLevel = 3 });
        // Twenty generations at level 4 sample the random choices; every percent must lie in
        // 10..29 and every speed in 60..79, and at least one percent above 20 shows the top of
        // that range is reached.
        var rings = Enumerable.Range(0, 20).SelectMany(i => new AutoLevelSet(4, config).SetLevel().Rings).ToList();
        Assert.All(rings, r => Assert.InRange(r.SectionsComplexity.Percent, 10, 29));
        Assert.All(rings, r => Assert.InRange(r.Speed, 60, 79));
        Assert.Contains(rings, r => r.SectionsComplexity.Percent > 20);
        // Booster Min and Max are both 100, so every ring at level 4 has one, while level 2 is
        // below StartLevel 3 and has none.
        Assert.All(rings, r => Assert.True(r.HasBooster));
        Assert.DoesNotContain(new AutoLevelSet(2, config).SetLevel().Rings, r => r.HasBooster);
        // Eight has no AutoSpeed entry, and its rings get a speed of 150.
        Assert.All(new AutoLevelSet(2, Config(Section(SegmentsCount.Eight, 0))).SetLevel().Rings, r => Assert.Equal(150, r.Speed));
    }

    [Fact]
    public void ExcelReaderSkipsBlankAndShortRows()
    {
        // Rewrites the CSV that the reader loads through Resources, unloading the cached asset
        // before and after, so the reader sees the new text and later tests see the restored file.
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", "exceldata.csv");
        var data = File.ReadAllText(file);
        Resources.UnloadAsset(Resources.Load<TextAsset>("exceldata"));
        try
        {
            // "1,3" and "9,5" are kept; the blank line, the one-field "4" and "6," with an empty
            // second field are dropped.
            File.WriteAllText(file, "1,3\n\n4\n6,\n9,5\n");
            var reader = new GameObject("Reader").AddComponent<ExcelReader>();
            Assert.Equal(new[] { (1, 3), (9, 5) }, reader.ExcelDataList.Select(d => (d.StartLevel, d.RingsCount)));
        }
        finally
        {
            File.WriteAllText(file, data);
            Resources.UnloadAsset(Resources.Load<TextAsset>("exceldata"));
        }
    }

    [Fact]
    public void RingGroupsItsPiecesAndLightsAShareOfThem()
    {
        var play = new Play();
        var ring = play.Scene.Rings[4];
        ring.gameObject.SetActive(true);
        // Five groups on ring 4, each of 4 pieces, 20 distinct pieces in all.
        ring.CreateSegments(5);
        var groups = Play.Segments(ring);
        Assert.All(groups, g => Assert.Equal(4, g.Segments.Count));
        Assert.Equal(20, groups.SelectMany(g => g.Segments).Distinct().Count());
        // The argument acts as a percent of the groups: 19% of 5 lights none, 40% of 5 lights 2.
        ring.TurnOnSegments(19);
        Assert.DoesNotContain(groups, g => g.IsTurnOn);
        ring.TurnOnSegments(40);
        // After a second of waiting, the lit pieces must sit at their local origin.
        play.Do("wait 1");
        Assert.Equal(2, groups.Count(g => g.IsTurnOn));
        Assert.All(groups.Where(g => g.IsTurnOn).SelectMany(g => g.Segments), s => Assert.Equal(Vector3.zero, s.transform.localPosition));
        Assert.True(ring.Floor.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void RingBoosterGoesOnAnUnlitGroupAndTheRingCompletes()
    {
        var play = new Play();
        var ring = play.Scene.Rings[0];
        var groups = Play.Segments(ring);
        var booster = play.Field<GameObject>(play.Game, "m_boosterPrefab");
        // Lights every group but the first, so the ring is not yet complete.
        groups.Skip(1).ToList().ForEach(g => g.Turn(true));
        Assert.False(ring.CheckForComplete());
        // The booster goes on the only unlit group, parented to its middle piece (Count / 2).
        ring.CreateBooster(booster);
        Assert.True(groups[0].HasBooster);
        Assert.Equal(groups[0].Segments[groups[0].Segments.Count / 2].transform, play.Field<GameObject>(ring, "m_boosterInstance").transform.parent);
        // Lighting a piece of a group that is already lit leaves the ring incomplete; only
        // lighting group 0 completes it.
        ring.TurnOnSegment(groups[1].Segments[0]);
        Assert.False(ring.CheckForComplete());
        groups[0].Turn(true);
        Assert.True(ring.CheckForComplete());
        ring.DestroyBooster(false);
        // With every group lit there is no place for a booster, so none is created.
        ring.CreateBooster(booster);
        Assert.False(play.Field<GameObject>(ring, "m_boosterInstance"));
        // CreateSegments builds new groups, so the list is read again; all are unlit and have no
        // booster.
        ring.CreateSegments(4);
        groups = Play.Segments(ring);
        Assert.DoesNotContain(groups, g => g.IsTurnOn || g.HasBooster);
    }

    [Fact]
    public void ShotOnALitGroupLosesOrOffersTheRewardAd()
    {
        var play = new Play();
        // With every group of the first ring lit, the tap must hit a lit group.
        Play.Segments(play.Scene.Rings[0]).ForEach(g => g.Turn(true));
        play.Do("tap");
        Assert.Equal(UiState.Lost, play.State);
        play = new Play();
        Play.Segments(play.Scene.Rings[0]).ForEach(g => g.Turn(true));
        // With an ad loaded, the same shot opens the reward menu and the state stays Game.
        play.Do("ads on", "tap");
        Assert.True(play.Field<GameObject>(play.Scene.Ui, "m_rewardMenu").activeSelf);
        Assert.Equal(UiState.Game, play.State);
    }

    [Fact]
    public void AutoRotatorPlaysNoneOneTwoOrAllOfItsEffects()
    {
        var play = new Play();
        var rotator = play.Field<AutoRotator>(play.Game, "m_autoRotator");
        // Three effects, each from level 1, with one setting whose boost speeds 200..300 are above
        // the base speed of 100.
        var effects = new[] { RotationEffects.Boost, RotationEffects.Delay, RotationEffects.ChangeDirection }.Select(e => new AutoEffectConfig
        {
            RotationEffects = e,
            UpLevel = 1,
            effectConfig = new RotationEffectConfigData
            {
                Settings = new List<RotationEffectSettingData> { new RotationEffectSettingData { MinSimpleTime = 1, MaxSimpleTime = 2, Speed = 5, Delay = 0.5f, BoostMinSpeed = 200, BoostMaxSpeed = 300 } }
            }
        }).ToList();
        var seen = new HashSet<(int, int, bool, bool)>();
        for (int run = 0; run < 40; run++)
        {
            // The number of effects cycles 1, 2, 3.
            int count = run % 3 + 1;
            int last = play.Field<int>(rotator, "m_randomValue");
            rotator.StopRotation();
            rotator.StartRotation(effects.Take(count).ToList(), 100);
            int value = play.Field<int>(rotator, "m_randomValue");
            Assert.NotEqual(last, value);
            // The value must change on every start and lie in 0..2^count-1, e.g. 0..3 for two
            // effects.
            Assert.InRange(value, 0, (1 << count) - 1);
            bool boosted = false, stopped = false;
            // 120 waits of 0.1 s watch 12 s of rotation for a boost (speed above 100) or a stop
            // (speed 0).
            for (int i = 0; i < 120; i++)
            {
                play.Do("wait 0.1");
                boosted |= play.Field<float>(rotator, "m_speed") > 100;
                stopped |= play.Field<float>(rotator, "m_speed") == 0;
            }
            seen.Add((count, value, boosted, stopped));
        }
        // Treated as a mask: 0 plays nothing, 1 with one effect plays the boost, and 3 with two
        // effects both boosts and stops; one effect alone never stops.
        Assert.Contains((1, 0, false, false), seen);
        Assert.Contains((1, 1, true, false), seen);
        Assert.Contains((2, 3, true, true), seen);
        Assert.DoesNotContain(seen, s => s.Item2 == 0 && (s.Item3 || s.Item4));
        Assert.DoesNotContain(seen, s => s.Item1 == 1 && s.Item4);
    }

    [Fact]
    public void ProgressCountsRingsAcrossFloorsInEveryStyle()
    {
        // Level 10 has 7 rings, shown as floors of 4 and 3; e.g. ring 5 is the first of three on
        // floor 2, so Rectangles shows 0.33.
        var expected = new Dictionary<string, string[]>
        {
            ["Rectangles"] = new[] { "0.25 0.00", "1.00 0.00", "1.00 0.33", "1.00 1.00" },
            ["Rings"] = new[] { "o@.....", "oooo@..", "ooooo@.", "ooooooo" },
            ["RingsWithNumbers"] = new[] { "1:o@.. 2:...", "1:oooo 2:@..", "1:oooo 2:o@.", "1:oooo 2:ooo" },
        };
        foreach (var style in expected)
        {
            var play = new Play(level: 10, progress: style.Key);
            var shown = new[] { 1, 4, 5, 7 }.Select(ring =>
            {
                // Sets the current ring directly and refreshes the text, then reads the third
                // screen line after "progress: ".
                Scene.Set(play.Game, "m_currentRing", ring);
                play.Scene.Ui.UpdateRingText();
                return play.Screen.Split('\n')[2].Substring("progress: ".Length);
            });
            Assert.Equal(style.Value, shown);
        }
    }

    [Fact]
    public void NewRecordIsTakenAtWinAndLoss()
    {
        var play = new Play();
        var best = play.Field<Text>(play.Scene.Ui, "m_bestScoreText");
        // A win at 5 over a best of 3 saves 5; a loss at 7 saves 7, resets Score to 0 and shows
        // NEW RECORD; a later loss at 2 keeps 7, leaves Score at 2 and clears the text.
        GameStatistics.BestScore = 3;
        GameStatistics.Score = 5;
        play.Scene.Ui.ChangeState(UiState.Win);
        Assert.Equal(5, GameStatistics.BestScore);
        GameStatistics.Score = 7;
        play.Scene.Ui.ChangeState(UiState.Lost);
        Assert.Equal((7, 0, "NEW RECORD"), (GameStatistics.BestScore, GameStatistics.Score, best.text));
        GameStatistics.Score = 2;
        play.Scene.Ui.ChangeState(UiState.Lost);
        Assert.Equal((7, 2, ""), (GameStatistics.BestScore, GameStatistics.Score, best.text));
    }
}
