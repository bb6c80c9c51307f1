/*
 * Plays whole board turns through Play.Board, which starts the debug scene on the board with four
 * computers, seed 7 and no items or bombs. The tests then read the printed trace and the static
 * Game_Main state the run leaves behind. Extra fields follow the defaults, so Person hands the
 * first player to the script's key presses and clicks. Each trace line begins with its frame,
 * which the tests parse to order events. StarStep and UseItem wrap Board for the two starts the
 * square and item tests share.
 */
using System.Linq;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Fields named giko set the first player, index 0 in Game_Main's per-player arrays, as
    /// gikoStep sets plstep[0].
    /// </summary>
    private const string Person = "gikoCom=false";
    // The first item box opens by frame 40; the item's show lasts 40 frames before the dice roll.
    private const string UseFirstItem = "wait 60; press RightArrow; press Return; ";

    [Fact]
    public void FourComputersPlayToTheGoalAndTheResult()
    {
        // Waits for the result scene, giving it up to 60000 frames, then one frame more.
        Play p = new Play().Board("until result 60000; wait 1");
        // Sorted ranks must be exactly 0 to 3, so no two players share a place.
        Assert.Equal(new[] { 0, 1, 2, 3 }, Game_Main.rsrank.OrderBy(r => r));
        Assert.Equal(4, p.Count("se Pl_Goal"));
        Assert.True(p.Has("text Talk_Lines: ゲームセット！"));
        Assert.All(Game_Main.rsspendturn, t => Assert.True(t > 0));
        // The result table's first row must hold the first player's zero-based rank plus one, as
        // ChangeCounter writes it with width 4.
        Assert.Contains(p.trace, l => l.Contains("text T_Result: 最終順位　　　　　│" + Result_ButtonCtrl.ChangeCounter(Game_Main.rsrank[0] + 1, 4, false)));
        // A finished game leaves no Stage key in the saved preferences.
        Assert.False(p.SavedNow().ContainsKey("Stage"));
    }

    [Fact]
    public void EveryStageBuildsAndPlaysTurns()
    {
        for (int stage = 1; stage < 8; stage++)
        {
            // Each stage from 1 to 7 gets 1200 frames; its board music is BGM number stage plus
            // one.
            Play p = new Play().Board("wait 1200", "boardStage=" + stage);
            Assert.True(p.Has("se Pl_SpaceCount"), "stage " + stage);
            Assert.True(p.Has("play BGM0 " + (Enum.BGM)(1 + stage)));
        }
    }

    [Fact]
    public void PersonChoosesFromTheItemBoxAndStopsTheDice()
    {
        // Left and Right skip empty slots; an item that may not be used now is refused.
        Play p = new Play().Board("wait 60; press LeftArrow; press Return; press RightArrow; wait 5", Person, "gikoStep=20", "gikoItem=Drink3,Shield,None");
        // The plain-die line twice, the refusal line, a refusal sound and no dice sound together
        // show that Return on the Shield started no roll.
        Assert.Equal(2, p.Count("text Talk_Lines: ふつうのサイコロ"));
        Assert.True(p.Has("text Talk_Lines: 即席シールド　　　　（今は使えないよ！）"));
        Assert.True(p.Has("se Sy_DontSel"));
        Assert.False(p.Has("se Pl_Dice"));

        // Four dice stop one at a time, left to right; the walk starts after the fourth.
        p = new Play().Board(UseFirstItem + "wait 50; press Return; wait 10; press Return; wait 10; press Return; wait 10; press Return; wait 200",
            Person, "gikoStep=20", "gikoItem=Dice4,None,None");
        Assert.True(p.Has("text Talk_Lines: サイコロを左から順に止めてね。"));
        // The first decision sound is the item choice, so Skip(1) leaves the frames of the four
        // die stops.
        int[] stops = p.trace.Where(l => l.Contains("se Sy_Decision_A")).Select(l => int.Parse(l.Split(' ')[0])).Skip(1).Take(4).ToArray();
        // Counts dice sounds after from + 1 up to to, leaving out the frame just after a stop:
        // with stops at a and b, Spinning(a, b) counts frames a + 2 to b.
        int Spinning(int from, int to) => p.trace.Count(l => l.Contains("se Pl_Dice") && int.Parse(l.Split(' ')[0]) is int f && f > from + 1 && f <= to);
        // More sound between the first two stops than between the last two shows the dice stopping
        // one by one, and sound before the fourth stop shows one still turning.
        Assert.True(Spinning(stops[0], stops[1]) > Spinning(stops[2], stops[3]));
        Assert.True(Spinning(stops[2], stops[3]) > 0);
        // After the last stop the dice stay silent for 60 frames, and the walk starts more than 64
        // frames after it.
        Assert.Equal(0, Spinning(stops[3], stops[3] + 60));
        Assert.True(p.Frame("se Pl_SpaceCount") > stops[3] + 64);

        // A ghosted player's cursed die shows only one or two.
        p = new Play().Board("wait 60; press Return; wait 200", Person, "gikoStep=20", "gikoGhost=1");
        Assert.True(p.Has("text Talk_Lines: サイコロを止めてね。"));
        int walk = p.Frame("se Pl_SpaceCount");
        // Before the walk only the face sounds Pl_Dice_0 and Pl_Dice_1, for one and two, may play.
        Assert.DoesNotContain(p.trace, l => l.Contains("se Pl_Dice_") && !l.Contains("Pl_Dice_0") && !l.Contains("Pl_Dice_1") && int.Parse(l.Split(' ')[0]) < walk);
        // From 20 a one or two lands on 21 or 22, and the ghost count of 1 is used up.
        Assert.InRange(Game_Main.plstep[0], 21, 22);
        Assert.Equal(0, Game_Main.plghost[0]);
    }

    /// <summary>The star die turns one face every 32 frames from one: stopped at once it walks one square.</summary>
    private static Play StarStep(int from, params string[] fields)
    {
        // The caller's fields go before Person and the star die; Return comes 45 frames after the
        // item is chosen.
        return new Play().Board(UseFirstItem + "wait 45; press Return; wait 400", fields.Concat(new[] { Person, "gikoStep=" + from, "gikoItem=Star,None,None" }).ToArray());
    }

    [Fact]
    public void SquaresMoveOnOrBackGiveItemsAndPutToSleep()
    {
        // From 8 the single step lands on 9, whose square moves on three to 12.
        Play p = StarStep(8);
        Assert.True(p.Has("text Talk_Lines: ３マス進む"));
        Assert.Equal(12, Game_Main.plstep[0]);

        // 18 plus one is 19, which sends the player back two, to 17.
        p = StarStep(18);
        Assert.True(p.Has("text Talk_Lines: ２マス戻る"));
        Assert.Equal(17, Game_Main.plstep[0]);

        // 3 plus one lands on 4, which fills the first item slot.
        p = StarStep(3);
        Assert.Equal(4, Game_Main.plstep[0]);
        Assert.NotEqual(Enum.Items.None, Game_Main.plitem[0, 0]);

        // With the rivals on the goal, the sleeper's next turn comes at once and is skipped.
        p = StarStep(13, "monaStep=60", "moralerStep=60", "ciStep=60", "gikoRank=3", "monaRank=0", "moralerRank=1", "ciRank=2");
        Assert.True(p.Has("text Talk_Lines: １回休み"));
        Assert.True(p.Frame("text Talk_Lines: あと１回休み") > p.Frame("text Talk_Lines: １回休み"));
        // 13 plus one is the sleep square 14; the skipped turn spends the rest, so plsleep is 0
        // again.
        Assert.Equal(14, Game_Main.plstep[0]);
        Assert.Equal(0, Game_Main.plsleep[0]);
    }

    private static Play UseItem(string item, params string[] fields)
    {
        // The user stands on 20 with the rivals on 30, 10 and 15, so the second player leads.
        return new Play().Board(UseFirstItem + "wait 700", fields.Concat(new[] { Person, "gikoStep=20", "gikoItem=" + item + ",None,None", "monaStep=30", "moralerStep=10", "ciStep=15" }).ToArray());
    }

    [Fact]
    public void ItemsTakeEffect()
    {
        // A drink adds its squares to the roll: here three more than the cursed die's one or two.
        Play p = new Play().Board(UseFirstItem + "wait 45; press Return; wait 200", Person, "gikoStep=11", "gikoGhost=1", "gikoItem=Drink3,None,None");
        // 11, plus one or two, plus three gives 15 or 16.
        Assert.InRange(Game_Main.plstep[0], 15, 16);

        p = UseItem("Bomb");
        Assert.True(p.Has("se It_Bomb"));
        // The bomb is laid on square 19, one below the user's 20.
        Assert.Contains(19, Game_Main.bomb);

        p = UseItem("Missile");
        Assert.True(p.Has("text Talk_Lines: ２回休み"));
        // The missile puts the leader, on 30, to sleep for two turns.
        Assert.Equal(new[] { 0, 2, 0, 0 }, Game_Main.plsleep);

        p = UseItem("Missile", "monaItem=Shield,None,None");
        Assert.True(p.Has("se It_Shield_B"));
        // The leader's Shield blocks the missile and is taken from its first slot.
        Assert.Equal(new[] { 0, 0, 0, 0 }, Game_Main.plsleep);
        Assert.Equal(Enum.Items.None, Game_Main.plitem[1, 0]);

        // The leader gets the gap / 8 + 2, the others the gap / 8 + 1, at least one.
        UseItem("MissileAll");
        // The leader, 10 ahead, gets 10 / 8 + 2 = 3; the two behind get the least, one each.
        Assert.Equal(new[] { 0, 3, 1, 1 }, Game_Main.plsleep);

        p = UseItem("Ghost");
        Assert.True(p.Has("text Talk_Lines: ドクサイコロ３個"));
        // Ghost and Lock give the same counts as MissileAll: 3 to the leader, 1 to each other
        // rival.
        Assert.Equal(new[] { 0, 3, 1, 1 }, Game_Main.plghost);

        UseItem("Lock");
        Assert.Equal(new[] { 0, 3, 1, 1 }, Game_Main.pllock);

        p = UseItem("Box", "monaItem=Drink9,None,None");
        Assert.True(p.Has("se It_Box"));
        // Box moves the leader's Drink9 into the user's first slot and empties the leader's.
        Assert.Equal(Enum.Items.Drink9, Game_Main.plitem[0, 0]);
        Assert.Equal(Enum.Items.None, Game_Main.plitem[1, 0]);

        // A locked player's items are refused.
        p = new Play().Board("wait 60; press RightArrow; press Return; wait 5", Person, "gikoLock=1", "gikoItem=Drink3,None,None");
        Assert.True(p.Has("ロックされていて使えないよ！"));
        Assert.True(p.Has("se Sy_DontSel"));
        Assert.Equal(Enum.Items.Drink3, Game_Main.plitem[0, 0]);
    }

    [Fact]
    public void BombOnTheRoadPutsTheOneWhoLandsOnItToSleep()
    {
        // On turn 1 the second player rolls a cursed die from 20, so either face lands on a bomb
        // at 21 or 22; the other 18 bomb slots hold -1.
        Play p = new Play().Board("wait 400", "nowTurn=1", "monaStep=20", "monaGhost=1", "setBomb=21,22" + string.Concat(Enumerable.Repeat(",-1", 18)));
        Assert.True(p.Has("text Talk_Lines: １回休み"));
        Assert.Equal(1, Game_Main.plsleep[1]);
        // The bomb landed on is taken away, so one is left and none lies on the sleeper's square.
        Assert.Single(Game_Main.bomb, b => b != -1);
        Assert.DoesNotContain(Game_Main.plstep[1], Game_Main.bomb);
    }

    [Fact]
    public void FiveDecisionsWhilePausedReturnToTheTitle()
    {
        // Unpausing starts the count again.
        string decide = "press Return; ";
        // Pause, three decisions, unpause, pause again, four decisions, 20 frames, then a fifth
        // decision: only the second run of five reaches the title.
        Play p = new Play().Board("wait 60; press RightControl; wait 55; " + decide + decide + decide + "press RightControl; wait 60; press RightControl; wait 55; " +
            decide + decide + decide + decide + "wait 20; " + decide + "until title 100", Person);
        Assert.Equal(3, p.Count("se Sy_Pause"));
        Assert.Equal(1, p.Count("se Sy_Cancel"));
        // Cancel must come after the last pause, its 55-frame wait, the presses that follow and
        // the 20-frame wait.
        Assert.True(p.Frame("se Sy_Cancel") > p.trace.Where(l => l.Contains("se Sy_Pause")).Select(l => int.Parse(l.Split(' ')[0])).Max() + 55 + 8 + 20);
        Assert.Equal(0, p.result);
    }

    [Fact]
    public void OnAPhoneTapsAlonePlayATurnAndPauseToLeave()
    {
        // 1080x2400 shows 270 pixels to a unit around (540, 1200): with one item the die slot is at
        // (475, 957), the item at (605, 957), the pause pad at (1012, 1456).
        string tap = "click 100 100; ";
        // The item is tapped twice before the choice takes effect; two taps anywhere stop the two
        // dice; the pause pad pauses, and five taps leave as keys do.
        Play p = new Play().Board("wait 60; click 605 957; wait 5; click 605 957; wait 50; " + tap + "wait 10; " + tap + "wait 200; click 1012 1456; wait 55; " +
            tap + tap + tap + tap + "wait 20; " + tap + "until title 100", Person, "gikoItem=Dice2,None,None", "--platform", "Android", "--screen", "1080x2400");
        Assert.True(p.Frame("text Talk_Lines: ダブルサイコロ") < p.Frame("se Sy_Decision_A"));
        int stop = p.Frame("text Talk_Lines: サイコロを左から順に止めてね。");
        int walk = p.Frame("se Pl_SpaceCount");
        // One decision sound for each of the two dice between the stop request and the walk.
        Assert.Equal(2, p.trace.Count(l => l.Contains("se Sy_Decision_A") && int.Parse(l.Split(' ')[0]) is int f && f > stop && f < walk));
        Assert.Equal(1, p.Count("se Sy_Pause"));
        Assert.Equal(1, p.Count("se Sy_Cancel"));
        Assert.Equal(0, p.result);
    }

    [Fact]
    public void GameIsSavedAtEveryTurnAndContinues()
    {
        // After 1500 frames the save must match the turn and squares in play at that moment.
        Play p = new Play().Board("wait 1500");
        var saved = p.SavedNow();
        Assert.Equal(0, saved["Stage"]);
        Assert.NotEqual(0, saved["Turn"]);
        Assert.Equal(Game_Main.turn, saved["Turn"]);
        for (int i = 0; i < 4; i++) Assert.Equal(Game_Main.plstep[i], saved[(i + 1) + "P_Step"]);

        // A new run on the same prefs file goes through the logo and title, picks Continue with
        // Down and two Returns, and must bring back that turn and those squares.
        p.Run("until intro 300; press Return; until title 100; wait 40; press DownArrow; press Return; press Return; until game 100; wait 1");
        Assert.Equal(saved["Turn"], Game_Main.turn);
        for (int i = 0; i < 4; i++) Assert.Equal(saved[(i + 1) + "P_Step"], Game_Main.plstep[i]);
    }
}
