/*
 * Runs the host through its scenes, from the logo or from the debug start, and checks the scene
 * changes, text, sounds and saved preferences in the trace. Saved writes the prefs file the run
 * starts from, and SavedNow reads what the run left in it. After each run the tests read the game
 * state loaded into the static fields of Game_Main and Title_ButtonCtrl.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Reaches the intro, skips it with Return, and waits 40 frames in the title before the next
    /// presses.
    /// </summary>
    private const string ToTitle = "until intro 300; press Return; until title 100; wait 40; ";

    [Fact]
    public void LogoPlaysItsMusicAtTheSavedVolumeAndLoadsTheIntro()
    {
        // A saved BGM volume of 4 plays at 0.2 and no save plays at 0.5, so each step is worth
        // 0.05.
        Play p = new Play().Saved("BGMVolume=4", "Stage=2").Run("wait 3");
        Assert.Contains("1 play BGM0 O_TJ_001951 0.2", p.trace);
        // The logo shows one of twelve cells, rogo_0 to rogo_11.
        Assert.Matches("^rogo_([0-9]|1[01])$", GameObject.Find("rogo").GetComponent<SpriteRenderer>().sprite.name);

        p = new Play().Run("until intro 300");
        Assert.Contains("1 play BGM0 O_TJ_001951 0.5", p.trace);
        Assert.Equal(240, p.Frame("scene intro"));
    }

    [Fact]
    public void IntroLoadsTheTitle46FramesAfterEnterOrAClick()
    {
        Play p = new Play().Run("until intro 300; press Return; until title 100");
        Assert.True(p.Has("text Click: 画面をクリックだ！"));
        // Return lands on frame 241, and the title loads 46 frames later; a click does the same.
        Assert.Equal(241 + 46, p.Frame("scene title"));

        p = new Play().Run("until intro 300; click 100 100; until title 100");
        Assert.Equal(241 + 46, p.Frame("scene title"));
    }

    [Fact]
    public void NewGameTakesTheChosenStageAndSeatsIntoTheGame()
    {
        Play p = new Play().Run(ToTitle + "press Return; press RightArrow; press RightArrow; press DownArrow; press Return; " +
            "press Return; press RightArrow; press RightArrow; press Return; press DownArrow; press Return; until game 100; wait 1");
        // The header shows the chosen stage, stage 2, and the game music loops at 0.5.
        Assert.True(p.Has("text BHeader: ジエン庭園"));
        Assert.True(p.Has("text BHeader: 　　　　１００"));
        Assert.True(p.Has("se Sy_Select"));
        Assert.Equal(2, Game_Main.stage);
        Assert.Equal(new[] { true, false, true, false }, Game_Main.plcom);
        Assert.True(p.Has("play BGM0 S_C 0.5 loop"));
    }

    /// <summary>
    /// Com=5 sets bits 0 and 2, so the first and third players are computers; item 4 loads as
    /// Drink3 in the third player's first slot.
    /// </summary>
    private static readonly string[] Save = { "Stage=1", "Turn=2", "Com=5", "1P_Step=7", "3P_Item_0=4" };

    [Fact]
    public void ContinueShowsTheSaveAndStartsIt()
    {
        Play p = new Play().Saved(Save).Run(ToTitle + "press DownArrow; press Return; press Return; until game 100");
        Assert.True(p.Has("text BHeader: ステージ：快晴ビーチ"));
        Assert.Equal(1, Game_Main.stage);
        Assert.Equal(2, Game_Main.turn);
        Assert.Equal(7, Game_Main.plstep[0]);
        Assert.Equal(Enum.Items.Drink3, Game_Main.plitem[2, 0]);
        Assert.Equal(new[] { true, false, true, false }, Game_Main.plcom);
    }

    [Fact]
    public void NewGameAsksBeforeItDeletesTheSave()
    {
        // The question opens on "keep"; keeping goes back, deleting opens the stage choice.
        Play p = new Play().Saved(Save).Run(ToTitle + "press Return; press Return; press Return; press UpArrow; press Return; wait 2");
        // The header shown twice means keeping the save returned to the first choice; once
        // deleting is chosen, Stage is gone from the save.
        Assert.Equal(2, p.Count("text AHeader: 初めから"));
        Assert.True(p.Has("se Pl_Sleep"));
        Assert.True(p.Has("text AHeader: ステージ選択"));
        Assert.False(p.SavedNow().ContainsKey("Stage"));
    }

    [Fact]
    public void OptionsChangeAndSaveTheVolumeTestTheSoundsAndShowTheStaff()
    {
        Play p = new Play().Run(ToTitle + "press DownArrow; press Return; press Return; press LeftArrow; press DownArrow; press RightArrow; press Escape; " +
            "press DownArrow; press Return; press RightArrow; press RightArrow; press Return; press DownArrow; press RightArrow; press RightArrow; press Return; press Escape; " +
            "press DownArrow; press Return; press Return; press Escape; press Escape; until intro 100");
        Assert.True(p.Has("volume BGM0 O_Title 0.45"));
        // The volume menu turns the menu's own cursor sound off and plays the new effect volume.
        int vol = p.Frame("text AHeader: 音量調整");
        Assert.DoesNotContain(p.trace, l => l.Contains("se Sy_Select 0.75") && int.Parse(l.Split(' ')[0]) > vol + 1);
        // BGM 9 plays at 0.45 (9 × 0.05) and SE 11 at 0.825 (11 × 0.075), against 0.75 at ten.
        Assert.True(p.Has("se Sy_Select 0.825"));
        // From ten, Left on the music row and Right on the effect row save 9 and 11.
        Assert.Equal(9, p.SavedNow()["BGMVolume"]);
        Assert.Equal(11, p.SavedNow()["SEVolume"]);
        // The sound test stops the title music, plays S_A and an effect, then starts the title
        // music again.
        Assert.True(p.Has("stop BGM0 O_Title"));
        Assert.True(p.Has("play BGM0 S_A 0.45 loop"));
        Assert.True(p.Has("se Sy_Decision_B 0.825"));
        Assert.True(p.Has("play BGM0 O_Title 0.45 loop"));
        Assert.True(p.Has("text Button: ＯＫ"));
        Assert.Equal(0, p.result);
    }

    [Fact]
    public void PrivacyLinkOpensItsUrlOnlyWhenClicked()
    {
        Play p = new Play().Run(ToTitle + "click 20 300; click 450 15; click 5 5");
        Assert.Equal(1, p.Count("url https://studio.example/unity/privacy"));
        // The link opens on the frame of the second click, title + 40 + 2 + 1; the clicks before
        // and after it open nothing.
        Assert.Equal(p.Frame("url"), p.Frame("scene title") + 40 + 2 + 1);
    }

    /// <summary>
    /// Ranks are zero-based, and only the first player's Com field is given.
    /// </summary>
    private static readonly string[] Values = {
        "--scene", "debug", "boardStage=5", "nowTurn=3", "setBomb=4,9" + string.Concat(Enumerable.Repeat(",-1", 18)), "bgmVolume=7", "seVolume=3",
        "gikoCom=true", "gikoStep=12", "gikoItem=Bomb,Box,None", "gikoSleep=2", "gikoGhost=1", "gikoLock=3",
        "gikoRank=2", "gikoSpendTurn=12", "gikoUseItem=3", "gikoLead=5", "gikoDislead=6", "gikoTopTurn=0",
        "monaRank=0", "monaSpendTurn=9", "moralerRank=3", "ciRank=1", "ciTopTurn=123",
    };

    [Fact]
    public void ResultShowsTheTableAndAnyKeyReturnsToTheTitle()
    {
        Play p = new Play().Run("wait 5; press Space; until title 100", Values.Append("debugSelect=Result").ToArray());
        string table = p.trace.First(l => l.Contains("text T_Result"));
        // Ranks 2, 0, 3, 1 show as places 3, 1, 4, 2; turn counts that are not given show 0.
        Assert.Contains("最終順位　　　　　│　　　３│　　　１│　　　４│　　　２", table);
        Assert.Contains("かかったターン数　│　　１２│　　　９│　　　０│　　　０", table);
        Assert.Contains("１位でいたターン数│　　　０│　　　０│　　　０│　１２３", table);
        Assert.True(p.Has("se Sy_Cancel"));
        // Space after 5 frames leaves, and the title loads 46 frames later, as it does after the
        // intro.
        Assert.Equal(p.Frame("scene result") + 5 + 46, p.Frame("scene title"));
    }

    [Fact]
    public void DebugStartCopiesItsValuesAndLoadsTheChosenScene()
    {
        Play p = new Play().Run("wait 1", Values.Append("debugSelect=Title").ToArray());
        // Choosing Title loads the intro scene on frame 1.
        Assert.Equal(new[] { "0 scene debug", "1 scene intro" }, p.trace.Take(2));
        Assert.Equal(5, Game_Main.stage);
        Assert.Equal(3, Game_Main.turn);
        Assert.Equal(new[] { 4, 9, -1 }, Game_Main.bomb.Take(3));
        // The other players' Com fields are not given, so only the first player is a computer.
        Assert.Equal(new[] { true, false, false, false }, Game_Main.plcom);
        Assert.Equal(12, Game_Main.plstep[0]);
        Assert.Equal(Enum.Items.Box, Game_Main.plitem[0, 1]);
        Assert.Equal((2, 1, 3), (Game_Main.plsleep[0], Game_Main.plghost[0], Game_Main.pllock[0]));
        Assert.Equal(new[] { 2, 0, 3, 1 }, Game_Main.rsrank);
        Assert.Equal((12, 3, 5, 6, 123), (Game_Main.rsspendturn[0], Game_Main.rsuseitem[0], Game_Main.rslead[0], Game_Main.rsdislead[0], Game_Main.rstopturn[3]));
        Assert.Equal((7, 3), (Title_ButtonCtrl.bgmvol, Title_ButtonCtrl.sevol));

        Assert.Equal("1 scene result", new Play().Run("wait 1", Values.Append("debugSelect=Result").ToArray()).trace[1]);
        Assert.Equal("1 scene game", new Play().Run("wait 1", Values.Append("debugSelect=Board").ToArray()).trace[1]);
    }

    [Fact]
    public void PhonesSizeTheCameraToTheScreenAndAskForATap()
    {
        Play p = new Play().Run("until intro 300; wait 1", "--platform", "Android", "--screen", "1080x2400");
        // At 270 pixels a unit, a height of 2400 gives 1200 / 270 ≈ 4.444 units for the half
        // height the camera size holds.
        Assert.Contains("1 camera size 4.444", p.trace);
        Assert.True(p.Has("text Click: 画面をタップだ！"));
        p = new Play().Run("until intro 300", "--platform", "IPhonePlayer", "--screen", "640x320");
        Assert.Contains("1 camera size 1.2", p.trace);
    }
}
