/*
 * Each test resets the static engine through Start, then drives a scene by taps, single frames and
 * runs of seconds. It checks three things: label texts, the items OnGUI drew in the latest frame,
 * and lines printed since that Start. It also reads the balance saved in PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of ../shared/jobs.md, each through the example's scene builders and the engine
// stand-in's frames and taps. The engine is static, so the tests stay in this one class, which
// xunit runs in turn.
public class JobTests
{
    /// <summary>
    /// A fresh temporary prefs path keeps one test's balance from leaking into the next. The seeded
    /// source makes every spin repeat from run to run, and the new writer limits Count to this
    /// start.
    /// </summary>
    private static void Start(int level, int? money = null, int seed = 1)
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        if (money is int saved)
        {
            PlayerPrefs.SetInt("TotalMoney", saved);
        }
        UnityEngine.Random.source = new System.Random(seed);
        Engine.output = new StringWriter();
        Engine.levels = Scenes.levels;
        Engine.Load(level);
        // One frame after Load so the scripts' Start methods have run and GUI.shown holds the
        // first drawing.
        Engine.Frame();
    }

    private static string Label(string name) => GameObject.Find(name).guiText.text;

    /// <summary>
    /// GUI.shown is rebuilt each frame, so this sees only the latest frame, matched by substring.
    /// </summary>
    private static bool Shows(string text) => GUI.shown.Any(item => item.Contains(text));

    /// <summary>
    /// Substring match over whole lines, so "sound: stop" counts "stop 1", "stop 2" and "stop 3"
    /// alike.
    /// </summary>
    private static int Count(string printed) => Engine.output.ToString().Split('\n').Count(line => line.Contains(printed));

    private static float Angle(int reel) => GameObject.Find("Spinner" + reel).transform.localEulerAngles.y;

    /// <summary>
    /// Taps one pixel inside the box that starts at transform.position: the Spin box at 190,720 is
    /// tapped at 191,721.
    /// </summary>
    private static void Tap(string name)
    {
        var at = GameObject.Find(name).transform.position;
        Engine.Tap(at.x + 1, at.y + 1);
    }

    private static void Spin()
    {
        Tap("Spin");
        // Eight seconds, as the host gives each typed tap, is enough for all three reels to stop.
        Engine.Run(8);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void FirstStartSavesABalanceOf500(int level)
    {
        Start(level);
        Assert.Equal(500, PlayerPrefs.GetInt("TotalMoney"));
    }

    [Fact]
    public void SavedBalanceIsReadOnTheNextStart()
    {
        Start(1, money: 1234);
        Spin();
        var after = Label("Credits");
        Assert.NotEqual("1234", after);
        // Reloaded without Start, so the same prefs file is read back.
        Engine.Load(1);
        Engine.Frame();
        Assert.Equal(after, Label("Credits"));
    }

    [Fact]
    public void MenuPlayLoadsTheGame()
    {
        Start(0);
        Tap("Play");
        Assert.Equal(1, Engine.level);
        Assert.NotNull(GameObject.Find("GameLogic"));
    }

    [Fact]
    public void MenuStoreOpensAt1500AndOtherwiseShowsANoticeFor3Point5Seconds()
    {
        // 1499 and 1500 sit either side of the store's limit; 3.4 then 0.2 more seconds bracket
        // the 3.5-second notice.
        Start(0, money: 1499);
        Tap("Store");
        Assert.True(Shows("you only have 1499"));
        Engine.Run(3.4);
        Assert.True(Shows("You can't afford that yet"));
        Engine.Run(0.2);
        Assert.False(Shows("You can't afford that yet"));
        Assert.Equal(0, Count("level 2"));
        Start(0, money: 1500);
        Tap("Store");
        // Load prints this for level 2, which has no builder, so the store's load request is what
        // is counted.
        Assert.Equal(1, Count("level 2 was loaded"));
    }

    [Fact]
    public void GameStartShowsBet5AndTheBalance()
    {
        Start(1, money: 800);
        Assert.Equal("5", Label("Bet"));
        Assert.Equal("800", Label("Credits"));
    }

    [Fact]
    public void BetMovesByOneWithin1To20()
    {
        Start(1);
        Tap("More");
        Assert.Equal("6", Label("Bet"));
        Tap("Less");
        Tap("Less");
        Assert.Equal("4", Label("Bet"));
        // Thirty taps are more than the 16 needed from 4 to reach 20, so the cap is hit.
        for (var i = 0; i < 30; i++)
        {
            Tap("More");
        }
        Assert.Equal("20", Label("Bet"));
        for (var i = 0; i < 30; i++)
        {
            Tap("Less");
        }
        Assert.Equal("1", Label("Bet"));
    }

    [Fact]
    public void SpinTakesTheBetAtOnceAndStartsTheReels015SecondsApart()
    {
        Start(1);
        Tap("Spin");
        Assert.Equal("495", Label("Credits"));
        Assert.Equal("0000", Label("Winnings"));
        Assert.Equal(1, Count("sound: spin"));
        // Index 0 is unused; a zero entry means that reel has not yet turned, and the first
        // nonzero angle records the time.
        var started = new double[4];
        for (var frame = 0; frame < 50; frame++)
        {
            Engine.Frame();
            for (var reel = 1; reel <= 3; reel++)
            {
                if (started[reel] == 0 && Angle(reel) != 0)
                {
                    started[reel] = Engine.time;
                }
            }
        }
        // 0.13 to 0.17 allows for the 0.02-second frame steps around 0.15.
        Assert.InRange(started[2] - started[1], 0.13, 0.17);
        Assert.InRange(started[3] - started[2], 0.13, 0.17);
    }

    [Fact]
    public void ReelsStopOnTheDrawnSymbolAndReportBack()
    {
        Start(1);
        Tap("Spin");
        Assert.False(Shows("Show Payouts"));
        Engine.Run(8);
        Assert.Equal(3, Count("sound: stop"));
        // The third reel's DelayTime ends the spin, and the top buttons come back.
        Assert.True(Shows("Show Payouts"));
        for (var symbol = 0; symbol < 6; symbol++)
        {
            GameObject.Find("Spinner1").SendMessage("StartSpin", symbol);
            Engine.Run(6);
            // Symbol s should stop at (360 - 60s) mod 360: symbol 0 at 0, symbol 2 at 240.
            Assert.Equal((360 - 60 * symbol) % 360, Angle(1));
        }
    }

    [Fact]
    public void SpinsDrawBySinceWinPayByTheTableAndWinAfterSevenLosses()
    {
        Start(1, money: 5000);
        int[] times = { 25, 15, 10, 8, 5, 2 };
        var paid = new bool[6];
        for (int spin = 0, losses = 0; spin < 400 && paid.Contains(false); spin++)
        {
            var before = int.Parse(Label("Credits"));
            Spin();
            // Inverts the stop angle: 240 gives (360 - 240) / 60 = 2, and 0 gives 360 mod 360 / 60
            // = 0.
            var symbols = Enumerable.Range(1, 3).Select(reel => (int)((360 - Angle(reel)) % 360 / 60)).ToArray();
            // Since the last win, losses 0 to 2 draw only symbols 2 to 5, from five losses the
            // first two reels match, and an eighth straight loss fails.
            if (losses < 3)
            {
                Assert.All(symbols, symbol => Assert.InRange(symbol, 2, 5));
            }
            if (losses >= 5)
            {
                Assert.Equal(symbols[0], symbols[1]);
            }
            var won = symbols.Distinct().Count() == 1;
            Assert.True(won || losses < 7);
            // With the bet of 5, symbol 1 pays 5 × 15 = 75.
            var winnings = won ? 5 * times[symbols[0]] : 0;
            Assert.Equal(won ? winnings.ToString() : "0000", Label("Winnings"));
            Assert.Equal((before - 5 + winnings).ToString(), Label("Credits"));
            Assert.Equal(before - 5 + winnings, PlayerPrefs.GetInt("TotalMoney"));
            paid[symbols[0]] |= won;
            losses = won ? 0 : losses + 1;
        }
        Assert.DoesNotContain(false, paid);
        Assert.NotEqual(0, Count("sound: win"));
    }

    [Fact]
    public void BetAboveTheBalanceShowsANoticeFor2SecondsAndDoesNotSpin()
    {
        Start(1, money: 3);
        Tap("Spin");
        Assert.True(Shows("Decrease your bet to something you can afford."));
        // 1.9 then 0.2 more seconds bracket the two-second notice.
        Engine.Run(1.9);
        Assert.True(Shows("Decrease your bet"));
        Engine.Run(0.2);
        Assert.False(Shows("Decrease your bet"));
        Assert.Equal("3", Label("Credits"));
        Assert.Equal(3, PlayerPrefs.GetInt("TotalMoney"));
        Assert.Equal(0, Count("sound: spin"));
    }

    [Fact]
    public void LosingAllMoneyOffersMenuOrPlayAgainAt500()
    {
        Start(1, money: 5);
        Spin();
        Assert.True(Shows("It seems you have lost all your money."));
        Assert.Equal("0", Label("Credits"));
        // The asserts give each point its role: this one restores 500 and keeps level 1, the one
        // at 150,650 loads level 0.
        Engine.Tap(330, 650);
        // One more frame so GUI.shown comes from a drawing made after the tap was handled.
        Engine.Frame();
        Assert.False(Shows("lost all your money"));
        Assert.Equal("500", Label("Credits"));
        Assert.Equal(500, PlayerPrefs.GetInt("TotalMoney"));
        Tap("Spin");
        Assert.Equal("495", Label("Credits"));

        Start(1, money: 5);
        Spin();
        Engine.Tap(150, 650);
        Assert.Equal(0, Engine.level);
        Assert.Equal(500, PlayerPrefs.GetInt("TotalMoney"));

        // A saved balance of 0 shows the notice at once, with no spin.
        Start(1, money: 0);
        Assert.True(Shows("It seems you have lost all your money."));
    }

    [Fact]
    public void ShowPayoutsTogglesTheImageAndBlocksSpins()
    {
        Start(1);
        Engine.Tap(395, 27);
        Assert.True(Shows("[image payouts"));
        Tap("Spin");
        // Still 500: the spin was refused while the payout image was open.
        Assert.Equal("500", Label("Credits"));
        Engine.Tap(395, 27);
        Assert.False(Shows("[image payouts"));
    }

    [Fact]
    public void GameMenuButtonLoadsTheMenu()
    {
        Start(1);
        Engine.Tap(85, 27);
        Assert.Equal(0, Engine.level);
        Assert.NotNull(GameObject.Find("Play"));
    }

    [Fact]
    public void AdsLoadOnTheFifthSpinAndShowOnTheEighthThenTheCountRestarts()
    {
        Start(1, money: 5000);
        for (var spin = 1; spin <= 13; spin++)
        {
            Spin();
            // Loads come at spins 5 and 13 and the show at 8, so after the show the count starts
            // again from zero.
            Assert.Equal(spin < 5 ? 0 : spin < 13 ? 1 : 2, Count("ad loaded"));
            Assert.Equal(spin < 8 ? 0 : 1, Count("ad shown"));
        }
    }

    [Fact]
    public void TestWinStartsAllReelsAtOnceAndPaysOut()
    {
        Start(1);
        GameObject.Find("GameLogic").SendMessage("TestWin");
        Assert.Equal("495", Label("Credits"));
        Engine.Frame();
        // One frame after TestWin every reel has turned, with no 0.15-second stagger between them.
        Assert.All(new[] { 1, 2, 3 }, reel => Assert.NotEqual(0, Angle(reel)));
        Engine.Run(8);
        Assert.Equal(3, Count("sound: stop"));
        Assert.Equal(495 + int.Parse(Label("Winnings")), int.Parse(Label("Credits")));
    }

    [Fact]
    public void LabelsChangeColourOnMessage()
    {
        Start(1);
        var bet = GameObject.Find("Bet");
        foreach (var (message, color) in new[] { ("MakeRed", Color.red), ("MakeGreen", Color.green), ("MakeBlue", Color.blue), ("MakeYellow", Color.yellow) })
        {
            bet.SendMessage(message);
            Assert.Equal(color, bet.guiText.color);
        }
    }
}
