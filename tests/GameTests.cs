/*
 * Runs the Game scene through Program with a fresh prefs file for each test, then drives it with
 * text commands and checks the resulting UI, console output and saved prefs. Start writes
 * prefs.txt into a temporary folder and builds the scene. Do, Type and SolveRoom1 feed commands to
 * Program.Run in order. Text, Hints, Active and Position read state back through Program.Find or
 * the scene. Console output is captured so that sound, vibration, ad, billing and url lines
 * written by the game can be asserted on, and tests never run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Scripts.Core.Utils;
using Scripts.Game;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the Game scene as the example does, on fresh saved data, and plays it by commands.
public class GameTests : IDisposable
{
    /// <summary>
    /// Receives everything written to Console, so tests can search it for "[sound]", "[vibrate]",
    /// "[ad]" and similar lines; it is never reset except where a test clears it by hand.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// xUnit creates a new instance for each test, so the Guid gives every test its own prefs
    /// folder and no saved state leaks between tests.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
    /// <summary>
    /// Replaced on every Start call, so a test that starts twice reads only the latest scene.
    /// </summary>
    GameObject scene;

    public GameTests()
    {
        // Redirecting Console.Out in the constructor captures output from the very first command
        // of each test.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        // Removes the folder and the prefs file recursively; the folder exists because every test
        // calls Start, which creates it.
        Directory.Delete(data, true);
    }

    void Start(string prefs = "", int width = 1080)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "prefs.txt"), prefs.Replace(' ', '\n'));
        scene = Program.Start(data, width);
    }

    /// <summary>
    /// Each line's Run result is joined in order, so a caller can check the reply to one command,
    /// such as a tap that starts with "blocked".
    /// </summary>
    string Do(params string[] lines) => string.Concat(lines.Select(Program.Run));
    /// <summary>
    /// Reads the Text component under the n-th object that Find returns for the name; n defaults to
    /// 1.
    /// </summary>
    string Text(string name, int n = 1) => Program.Find(name, n).GetComponentInChildren<Text>().text;
    string Prefs => File.ReadAllText(Path.Combine(data, "prefs.txt"));
    string Hints => scene.GetComponentInChildren<HintsPopup>().HintsText.text;
    bool Active(string name) => Program.Find(name) != null;
    /// <summary>
    /// Turns each character into its own tap command, so "KEY" becomes "tap K", "tap E", "tap Y".
    /// </summary>
    void Type(string letters) => Do(letters.Select(c => "tap " + c).ToArray());
    Vector3 Position(string name) => Program.Find(name).transform.position;

    /// <summary>
    /// Zooms the code panel in, types the answer and then waits 3 seconds, which is long enough for
    /// the tests that follow to see the solved room, the reward and the saved prefs.
    /// </summary>
    void SolveRoom1()
    {
        Do("tap CodeStatic", "wait 1");
        Type("KEY");
        Do("wait 3");
    }

    [Fact]
    public void StartShowsRoomOneAtOnceAndLaterRoomsAfterTheTransition()
    {
        Start();
        Assert.Equal("1", Text("Level"));
        Assert.Equal("It turns in a lock\nSmall and metal, on a ring", Hints);
        Assert.Equal(2, Program.Find("Rooms").transform.childCount);
        Assert.Equal(0f, scene.GetComponentInChildren<SceneTransition>().GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1080f, scene.GetComponent<CanvasScaler>().referenceResolution.x);

        // A second Start overwrites prefs.txt and replaces scene, so the same test can compare
        // room 1 with a later room that opens behind the transition cover.
        Start("CurrentRoom=2");
        var cover = scene.GetComponentInChildren<SceneTransition>().GetComponent<CanvasGroup>();
        Assert.True(cover.alpha > 0.5f);
        Do("wait 1");
        Assert.Equal(0f, cover.alpha);
        Assert.Equal("2", Text("Level"));
        Assert.Contains("[sound] Transition", output.ToString());
    }

    [Fact]
    public void WideScreenWidensTheCanvas()
    {
        Start(width: 2048);
        Assert.Equal(1400f, scene.GetComponent<CanvasScaler>().referenceResolution.x);
    }

    [Fact]
    public void ZoomBringsAnObjectToTheCentreAndBack()
    {
        Start();
        Vector3 rest = Position("Picture");
        Do("tap Picture", "wait 1");
        // Vectors are compared through ToString, so values within the printed precision count as
        // equal.
        Assert.Equal(new Vector3(540, 960, 1).ToString(), Position("Picture").ToString());
        Assert.Equal(1f, Program.Find("Picture").transform.localScale.x);
        Do("tap Overlay", "wait 1");
        Assert.Equal(rest.ToString(), Position("Picture").ToString());

        Do("tap CodeStatic", "wait 1");
        Assert.True(Active("CodePanel"));
        Assert.False(Active("CodeStatic"));
        Do("tap CodePanel", "wait 1");
        Assert.False(Active("CodePanel"));
        Assert.True(Active("CodeStatic"));
    }

    [Fact]
    public void TilesFillTheSlotsInOrder()
    {
        Start();
        Do("tap CodeStatic", "wait 1");
        Engine.Tap(Program.Find("Y"), false);
        // The tap here goes straight to Engine rather than through Do, and the test then checks
        // the parent's scale.
        Assert.Equal(0.9f, Program.Find("Y").transform.parent.localScale.x);
        Type("KE");
        Assert.Equal("K", Text("Input", 1));
        Assert.Equal("E", Text("Input", 2));
        Assert.Equal(250, Program.Find("Input").GetComponentInChildren<Text>().fontSize);
        Do("tap Input 2");
        Assert.Equal("", Text("Input", 2));
        Do("tap E", "tap Backspace");
        Assert.Equal("", Text("Input", 2));
        Assert.Equal("K", Text("Input", 1));
    }

    [Fact]
    public void WrongWordVibratesClearsAndReenablesTilesButKeepsRevealedLetters()
    {
        Start();
        Do("tap Answer", "wait 1");
        Type("AE");
        Assert.Contains("[vibrate]", output.ToString());
        Assert.True(Active("WrongMessage"));
        Assert.False(Program.Find("Letter").GetComponent<Button>().interactable);
        Do("wait 2");
        Assert.True(Program.Find("Letter").GetComponent<Button>().interactable);
        // After the 2-second wait the slots are cleared, except for the K revealed earlier by the
        // Answer button.
        Assert.Equal(new[] { "K", "", "" }, new[] { 1, 2, 3 }.Select(n => Text("Input", n)));
        // Backspace on slot 1 leaves the revealed K in place.
        Do("tap Input 1", "tap Backspace");
        Assert.Equal("K", Text("Input", 1));
    }

    [Fact]
    public void RightWordSolvesTheRoomAndSavesProgress()
    {
        Start();
        SolveRoom1();
        Assert.Null(Program.Find("Chain", 2));
        Assert.False(Program.Find("TopPanel").GetComponent<CanvasGroup>().blocksRaycasts);
        Assert.StartsWith("blocked", Do("tap Door 2"));
        Assert.Contains("[sound] CodeCorrect", output.ToString());
        Assert.Equal("Room 1 completed", Text("Title"));
        Assert.Equal("+10", Text("Reward"));
        Assert.Contains("CurrentRoom=2", Prefs);
        Assert.Contains("OpenedLevel=2", Prefs);
        // Starting from 100 coins, the +10 reward gives 110.
        Assert.Contains("Coins=110", Prefs);
    }

    [Fact]
    public void ReplayedRoomGivesNoReward()
    {
        Start("OpenedLevel=3");
        SolveRoom1();
        Assert.Equal("", Text("Reward"));
        // OpenedLevel=3 means room 1 was already passed, so coins stay at 100 and the opened level
        // does not drop to 2.
        Assert.Contains("Coins=100", Prefs);
        Assert.Contains("OpenedLevel=3", Prefs);
    }

    [Fact]
    public void AnswerButtonRevealsALetterAndZoomsThePanelIn()
    {
        Start();
        Do("tap Answer", "wait 1");
        Assert.Equal("K", Text("Input"));
        Assert.True(Active("CodePanel"));
        // The letter costs 50, so the default 100 falls to 50 and is saved at once.
        Assert.Equal("50", Text("Coins"));
        Assert.Contains("Coins=50", Prefs);
    }

    [Fact]
    public void PurchaseWithTooFewCoinsSpendsNothingAndOpensTheShop()
    {
        Start("Coins=40");
        Do("tap Answer");
        Assert.True(Active("CoinsShop"));
        Assert.False(Active("CodePanel"));
        // The short wait lets the hints popup and the shop appear together after the key is tapped
        // with only 40 coins.
        Do("tap Close", "tap Hints", "tap Key", "wait 0.1");
        Assert.True(Active("HintsPopup") && Active("CoinsShop"));
        Assert.Equal("40", Text("Coins"));
    }

    [Fact]
    public void KeyCompletesTheRoomAndNextLeadsIntoRoomTwo()
    {
        Start();
        Do("tap Hints", "tap Key", "wait 1");
        Assert.Equal("Room 1 completed", Text("Title"));
        Do("tap Next", "wait 4");
        Assert.Equal("2", Text("Level"));
        Assert.Equal("You walk through it\nIt has a handle", Hints);
        // Prefs is read before Start rewrites the file, so the scene reloads exactly the progress
        // saved by the previous run.
        Start(Prefs);
        Assert.Equal("2", Text("Level"));
    }

    [Fact]
    public void NextOpensTheDoorIntoTheNextRoom()
    {
        Start();
        SolveRoom1();
        Do("tap Next", "wait 1");
        Assert.Equal("1", Text("Level"));
        Do("wait 3");
        Assert.Equal("2", Text("Level"));
        Assert.True(Program.Find("TopPanel").GetComponent<CanvasGroup>().blocksRaycasts);
        Assert.Contains("[sound] FootSteps", output.ToString());
    }

    [Fact]
    public void LastRoomStaysCurrentAndComingSoonFollows()
    {
        // Room 25 is treated as the last room here, so going on shows ComingSoon while CurrentRoom
        // stays at 25.
        Start("CurrentRoom=25 OpenedLevel=25 Coins=500");
        Do("tap Hints", "tap Key", "wait 1");
        Assert.Equal("", Text("Reward"));
        Do("tap Next", "wait 4");
        Assert.True(Active("ComingSoon"));
        Assert.Contains("CurrentRoom=25", Prefs);
    }

    [Fact]
    public void MenuAndLevelsFadeThenLoadTheSceneAndBackQuits()
    {
        Start();
        Do("tap Pause", "tap Menu");
        Assert.Equal("Game", Engine.SceneName);
        Do("wait 1");
        Assert.Equal("Menu", Engine.SceneName);

        Start();
        SolveRoom1();
        Do("tap Levels", "wait 1");
        Assert.Equal("Levels", Engine.SceneName);

        Start();
        Do("back");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PauseSwitchesChangeAndKeepTheSettings()
    {
        Start();
        Do("tap Pause", "tap Music", "tap Sounds", "tap Vibration");
        Assert.Contains("[sound] Music muted", output.ToString());
        Assert.Contains("IsMusicOn=0", Prefs);
        Assert.Contains("IsSoundsOn=0", Prefs);
        Assert.Contains("IsVibrationOn=0", Prefs);
        // Clearing the buffer makes the DoesNotContain check below see only the taps made after
        // sounds were switched off.
        output.GetStringBuilder().Clear();
        Do("tap Close", "tap Picture");
        Assert.DoesNotContain("[sound]", output.ToString());

        // Restarting with the saved prefs checks that the switches survive a reload.
        Start(Prefs);
        Do("tap Pause");
        Assert.Equal("Music off", Text("Music"));
        Do("tap Door");
        Assert.DoesNotContain("[vibrate]", output.ToString());
    }

    [Fact]
    public void AdButtonPlaysARewardedAdAndTheRewardIsCredited()
    {
        Start();
        Do("tap Ad");
        // The ad is wrapped by a music mute and unmute, in that order, and its reward of 25 takes
        // 100 coins to 125.
        Assert.Contains("[sound] Music muted\n[ad] rewardedVideo\n[sound] Music unmuted", output.ToString());
        Assert.True(Active("RewardPopUp"));
        Assert.Contains("Coins=125", Prefs);
    }

    [Fact]
    public void InterstitialsFromRoom24OnEvenRoomsPauseMusicOnlyWhenOn()
    {
        // Room 23 shows no ad after a second; room 24 shows an interstitial, and with music
        // already off there is no unmute line.
        Start("CurrentRoom=23");
        Do("wait 1");
        Assert.DoesNotContain("[ad]", output.ToString());
        Start("CurrentRoom=24 IsMusicOn=0");
        Do("wait 1");
        Assert.Contains("[ad] interstitial", output.ToString());
        Assert.DoesNotContain("Music unmuted", output.ToString());
    }

    [Fact]
    public void PaidCoinsAreAddedAndSaved()
    {
        Start();
        Do("tap Coins", "wait 0.1");
        Assert.True(Active("CoinsShop"));
        // A purchase counts as paid only after this switch; without it, as in the next test,
        // buying writes an unpaid billing line and the coins stay at 100.
        Billing.Store.SetPaidForTests(true);
        Do("tap Buy100", "wait 0.1");
        Assert.Equal("200", Text("Coins"));
        Assert.Contains("Coins=200", Prefs);
    }

    [Fact]
    public void UnpaidPurchaseAddsNoCoins()
    {
        Start();
        Do("tap Coins", "tap Buy500", "wait 0.1");
        Assert.Contains("[billing] coins_500 unpaid", output.ToString());
        Assert.Equal("100", Text("Coins"));
    }

    [Fact]
    public void DoorShakesVibratesAndIgnoresTapsWhileShaking()
    {
        Start();
        Vector3 rest = Position("Door");
        Assert.Equal("Door took the tap\n", Do("tap Door"));
        Assert.Contains("[vibrate]", output.ToString());
        // A second tap while the door is still shaking is refused, and after 0.5 seconds the door
        // is back at rest and accepts taps again.
        Assert.StartsWith("blocked", Do("tap Door"));
        Do("wait 0.5");
        Assert.Equal(rest.ToString(), Position("Door").ToString());
        Assert.Equal("Door took the tap\n", Do("tap Door"));
    }

    [Fact]
    public void ShareWritesTheIconAndRateOpensTheStorePage()
    {
        Start();
        Do("share", "rate");
        string png = Path.Combine(Application.temporaryCachePath, "shared_img.png");
        // Only the first four bytes of the PNG signature are checked, which is enough to show that
        // an image file was written to the cache path.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
        Assert.Contains("Can you escape every room?", output.ToString());
        // The store page opened by rate is built from Application.identifier.
        Assert.Contains("[url] http://play.google.com/store/apps/details?id=" + Application.identifier, output.ToString());
    }
}
