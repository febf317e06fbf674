/*
 * Drives the example's scene "10" through Program's text commands and checks what it does. Each
 * test's constructor sends console output into a buffer and starts a fresh run. The test then
 * steps that run with clicks, key presses and frame counts, and reads back scene objects,
 * PlayerPrefs and printed lines. Helpers look objects up by name in Host.Objects, so the first
 * match wins when a name repeats. LoseRun and PassLevel replay fixed input scripts whose timing
 * fits the level-one layout. Until advances one frame at a time under a cap, so a condition that
 * never comes true fails instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays scene "10" of the example from a fresh engine and empty PlayerPrefs.</summary>
public class GameTests
{
    /// <summary>
    /// Holds everything written to Console during one test; sounds, ads, purchases and opened pages
    /// are asserted through this text.
    /// </summary>
    readonly StringWriter printed = new StringWriter();

    public GameTests()
    {
        // Redirecting before Start means output printed while the scene starts up is captured too.
        Console.SetOut(printed);
        // With no prefs file the run starts from defaults; StartAt passes a file to begin from
        // saved values.
        Program.Start("10", null);
    }

    /// <summary>
    /// Feeds each command to Program.Run in the given order; the assertions that follow rely on
    /// each command having taken effect when it returns.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Run(line);
        }
    }

    /// <summary>
    /// The condition is checked before each step, so one that is already true costs no frames;
    /// after 3000 stepped frames the assertion fails.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < 3000, "never happened");
            Run("frames 1");
        }
    }

    /// <summary>
    /// Throws if no object has the name; for repeated names such as BlueCube, the earliest in
    /// Host.Objects is returned.
    /// </summary>
    static GameObject Obj(string name) => Host.Objects.First(g => g.name == name);
    static string Text(string name) => Obj(name).GetComponent<Text>().text;
    static ScoreManager Score => Obj("SceneManager").GetComponent<ScoreManager>();
    /// <summary>
    /// Tells whether the Highlighter child at that index renders; the red-row test expects index 2
    /// to light first.
    /// </summary>
    static bool Lit(int child) => Obj("Highlighter").transform.GetChild(child).GetComponent<MeshRenderer>().enabled;
    static int Count(string name) => Host.Objects.Count(g => g.name == name);
    /// <summary>
    /// TrimEnd removes trailing whitespace, including a carriage return, and then whole lines are
    /// compared, so a partial match is not counted.
    /// </summary>
    int Lines(string line) => printed.ToString().Split('\n').Count(l => l.TrimEnd() == line);

    /// <summary>
    /// Writes the prefs text to a temp file and restarts from it, e.g. "CurrentLevel=3\n" starts at
    /// level 3.
    /// </summary>
    static void StartAt(string prefs)
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, prefs);
        Program.Start("10", file);
    }

    /// <summary>With the gate kept up, the first red cube reaches the Destroyer.</summary>
    static void LoseRun()
    {
        // Until polls LoserPreafb, which is set when the run is lost.
        Run("click GameStart", "click GateUp");
        Until(() => Score.LoserPreafb != null);
    }

    static void PassLevel()
    {
        // The frame counts fit the level-one layout: the gate is raised, lowered and raised again
        // at fixed frames so blue rows pass and red rows are held. Changing spawn positions or
        // step time would break this script.
        Run("click GameStart", "frames 804", "click GateUp", "frames 60", "click GateDown", "frames 300", "click GateUp");
        Until(() => Obj("LevelPassed").activeSelf);
    }

    [Fact]
    public void StartSavesLevelOneAndFreezesTimeUntilGameStart()
    {
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(new[] { "1", "1", "2" }, new[] { Text("Level"), Text("Opening"), Text("Next") });
        Assert.True(Obj("GameStart").activeSelf);
        // Time is frozen before GameStart, so twenty frames leave the Pusher at x 0.
        Run("frames 20");
        Assert.Equal(0f, Obj("Pusher").transform.position.x);
        Run("click GameStart");
        Assert.False(Obj("GameStart").activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RestartContinuesAtSavedLevelAndLaterLevelManagersDestroyThemselves()
    {
        StartAt("CurrentLevel=3\n");
        Assert.Equal("3", Text("Level"));
        // Reloading the scene creates another LevelManager; after two frames only one remains and
        // it still shows level 3.
        SceneManager.LoadScene("10");
        Run("frames 2");
        Assert.Equal(1, Count("LevelManager"));
        Assert.Equal("3", Text("Level"));
    }

    [Fact]
    public void LevelOneSpawnsTheFourFirstPrefabsChainedFromSpawnPoint()
    {
        var prefabs = Obj("SceneManager").GetComponent<Spawner>().ScenePrefabs.Select(p => p.GetComponent<PrefabSetup>()).ToArray();
        Assert.Equal(new[] { "BlueRowParent", "RedRowParent", "BlueRowParent", "RedRowParent" }, prefabs.Select(p => p.NewParent.name));
        // Each parent sits after the previous one at 9, 10, 11.4 and 12.4; rounding to three
        // places absorbs float error.
        Assert.Equal(new[] { 9f, 10f, 11.4f, 12.4f }, prefabs.Select(p => (float)Math.Round(p.NewParent.transform.position.x, 3)));
        // Twelve cubes is the total later used for Progress, which reads 1/12 after one cube.
        Assert.Equal(12f, Score.TotalCubes);
    }

    /// <summary>
    /// Each case pairs a level with its expected prefab count and Pusher step time, sampling levels
    /// 2, 5, 10 and 20.
    /// </summary>
    [Theory]
    [InlineData(2, 4, .25f)]
    [InlineData(5, 8, .2f)]
    [InlineData(10, 10, .18f)]
    [InlineData(20, 20, .15f)]
    public void LaterLevelsSpawnByBand(int level, int prefabs, float stepTime)
    {
        StartAt("CurrentLevel=" + level + "\n");
        var spawner = Obj("SceneManager").GetComponent<Spawner>();
        Assert.Equal(prefabs, spawner.ScenePrefabs.Length);
        // Levels past one draw only BlueRow or RedRow prefabs.
        Assert.All(spawner.ScenePrefabs, p => Assert.Contains(p.name, new[] { "BlueRow", "RedRow" }));
        Assert.Equal(stepTime, Obj("Pusher").GetComponent<MovingForward>().time);
    }

    [Fact]
    public void PusherStepsEveryStepTimeAndCubesRideItToTheGate()
    {
        // After GameStart the Pusher is still at x 0 after 14 frames and takes its first step of
        // 0.2 back along x on the 15th.
        Run("click GameStart", "frames 14");
        Assert.Equal(0f, Obj("Pusher").transform.position.x);
        Run("frames 1");
        Assert.Equal(-.2f, Obj("Pusher").transform.position.x, 3);
        var cube = Obj("BlueCube");
        // Cubes start hidden and are visible by the time they wait at the gate at x 0.2.
        Assert.False(cube.GetComponent<MeshRenderer>().enabled);
        Run("frames 800");
        Assert.Equal(.2f, cube.transform.position.x, 3);
        Assert.True(cube.GetComponent<CubeSetup>().Waiting);
        Assert.True(cube.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void CubesKnowTheirLanes()
    {
        // One frame lets CubeSetup assign lanes; the first three BlueCubes get lanes 0, 1 and 2 in
        // order.
        Run("frames 1");
        Assert.Equal(new[] { 0, 1, 2 }, Host.Objects.Where(g => g.name == "BlueCube").Take(3).Select(g => g.GetComponent<CubeSetup>().CurPlace));
    }

    [Fact]
    public void GateMovesInFourHeightsClampedAndRecolours()
    {
        var gate = Obj("Gate").GetComponent<GatePositionChanging>();
        // GateUp takes the gate from height index 0 to index 1 at y 0.3; the indicators then show
        // Red on the lower one and Blue above it.
        Run("click GateUp", "frames 1");
        Assert.Equal(.3f, Obj("Gate").transform.position.y, 3);
        Assert.Equal(new[] { "Red", "Blue", "Blue" }, new[] { "LowreIndi0", "MidIndi0", "UpperIndi0" }.Select(n => Obj(n).GetComponent<MeshRenderer>().material.name));
        // From index 1, two W presses reach the top index 3 at y 0.7 and the third press is
        // clamped.
        Run("key W 1", "key W 1", "key W 1");
        Assert.Equal(3, gate.currentPos);
        Assert.Equal(.7f, Obj("Gate").transform.position.y, 3);
        // GateDown and two S presses reach index 0 at y 0.1; the last press is clamped.
        Run("click GateDown", "key S 1", "key S 1", "key S 1");
        Assert.Equal(0, gate.currentPos);
        Assert.Equal(.1f, Obj("Gate").transform.position.y, 3);
    }

    [Fact]
    public void BlueCubesPassingTheRaisedGateScore()
    {
        Run("click GameStart", "click GateUp");
        // The first scoring cube adds 10, plays BlueNote once and spawns one PlusTen object.
        Until(() => Score.Score > 0);
        Assert.Equal(10, Score.Score);
        Assert.Equal(1, Lines("sound: BlueNote"));
        Assert.Equal(1, Count("PlusTen"));
        Assert.Equal(1f, Score.DestroyedCubes);
        // Progress scales by destroyed over total cubes: 1 of 12.
        Assert.Equal(1f / 12, Obj("Progress").transform.localScale.x);
        // Twelve frames later the PlusTen objects are gone and the rest of the row has scored, 3 ×
        // 10 = 30.
        Run("frames 12");
        Assert.Equal(0, Count("PlusTen"));
        Assert.Equal(30, Score.Score);
    }

    [Fact]
    public void RedRowHeldAtTheGateLightsItsLanesAndIsCleared()
    {
        Run("click GameStart", "click GateUp");
        // A score of 30 marks the first blue row through; lowering the gate then holds the red
        // row.
        Until(() => Score.Score == 30);
        Run("click GateDown");
        Assert.False(Lit(2));
        // Lane 2 lights first while lanes 0 and 1 stay dark.
        Until(() => Lit(2));
        Assert.False(Lit(1) || Lit(0));
        // The red row adds 60, from 30 to 90, with three PlusTwinty objects and six destroyed
        // cubes in total.
        Until(() => Score.Score == 90);
        Assert.Equal(6f, Score.DestroyedCubes);
        Assert.Equal(3, Count("PlusTwinty"));
        Assert.Equal(1, Lines("sound: ThirdNote"));
    }

    [Fact]
    public void RedCubeAtTheDestroyerEndsTheRun()
    {
        LoseRun();
        // Within five frames: Loose plays, time freezes, the final score shows 30, the HUD hides
        // and Continue is offered while Reset stays hidden.
        Run("frames 5");
        Assert.Equal(1, Lines("sound: Loose"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("30", Text("FinalScore"));
        Assert.False(Obj("HUD").activeSelf);
        Assert.True(Obj("Continue").activeSelf);
        Assert.False(Obj("Reset").activeSelf);
        var bar = Obj("LoadingBar").GetComponent<RadialProgress>();
        // Reset appears one frame after the radial bar reports Done.
        Until(() => bar.Done);
        Run("frames 1");
        Assert.True(Obj("Reset").activeSelf);
        Assert.True(bar.LoadingBar.fillAmount < 1f);
    }

    [Fact]
    public void FinishedContinueAdMovesCubesBackAndDropsTheLosingPrefab()
    {
        LoseRun();
        // The last BlueCube in object order is kept to measure how far cubes move back.
        var behind = Host.Objects.Last(g => g.name == "BlueCube").transform;
        var x = behind.position.x;
        var loser = Score.LoserPreafb.GetComponent<PrefabSetup>().Cubes;
        var spawner = Obj("SceneManager").GetComponent<Spawner>();
        // After Continue the spawner is expected to point at the first prefab that still has a
        // live cube.
        var firstWithCubes = spawner.ScenePrefabs.First(p => p.GetComponent<PrefabSetup>().Cubes.Any(c => c != null));
        Run("click Continue");
        Assert.Equal(1, Lines("ad: rewardedVideo, Finished"));
        Assert.Same(firstWithCubes, spawner.ThePrefab);
        // A finished rewarded ad moves cubes back by 2 along x, destroys the losing prefab's cubes
        // and resumes time.
        Assert.Equal(x + 2, behind.position.x, 3);
        Assert.All(loser, cube => Assert.True(cube == null));
        Assert.Equal(6f, Score.DestroyedCubes);
        Assert.False(Obj("Continue").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Clearing LoserPreafb lets Until detect the next loss; after it, Continue is not offered
        // again and Reset is.
        Score.LoserPreafb = null;
        Until(() => Score.LoserPreafb != null);
        Assert.False(Obj("Continue").activeSelf);
        Assert.True(Obj("Reset").activeSelf);
    }

    [Fact]
    public void SkippedContinueAdReloadsTheScene()
    {
        LoseRun();
        var lost = Score;
        // "ad Skipped" sets the result of the next ad, so Continue reloads the scene; the old
        // ScoreManager then compares equal to null under Unity's equality for destroyed objects.
        Run("ad Skipped", "click Continue", "frames 1");
        Assert.True(lost == null);
        Assert.Equal("0", Text("Score"));
        Assert.False(Obj("Continue").activeSelf);
    }

    [Fact]
    public void ResetReloadsTheSceneAtTheSameLevel()
    {
        LoseRun();
        var lost = Score;
        // Reset only becomes visible after the loading bar finishes.
        Until(() => Obj("Reset").activeSelf);
        Run("click Reset", "frames 1");
        Assert.True(lost == null);
        Assert.Equal("1", Text("Level"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelPassedShowsForTwoSecondsThenLoadsTheNextLevel()
    {
        PassLevel();
        var passed = Score;
        // LevelPassed is still shown after 99 more frames, and the next level has loaded two
        // frames later.
        Run("frames 99");
        Assert.True(Obj("LevelPassed").activeSelf);
        Run("frames 2");
        Assert.True(passed == null);
        // Level 2 is saved and shown with 3 as next, and its step time is 0.25.
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(new[] { "2", "3" }, new[] { Text("Level"), Text("Next") });
        Assert.Equal(.25f, Obj("Pusher").GetComponent<MovingForward>().time);
        // Clearing Advertisement's private static initialized flag by reflection means
        // ShowRandomAd runs with ads not initialized; the test still expects level 3 to be saved
        // 101 frames later.
        typeof(UnityEngine.Advertisements.Advertisement).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Obj("LevelManager").GetComponent<LevelsManager>().ShowRandomAd();
        Run("frames 101");
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentLevel"));
    }

    [Fact]
    public void UnpaidPurchaseIsLoggedAndAdsStay()
    {
        // The payment is declined, as the two logged lines show, so NoAds stays and Continue still
        // plays the rewarded ad.
        Run("click NoAds");
        Assert.Equal(1, Lines("Purchasing product asychronously: 'noads'"));
        Assert.Equal(1, Lines("OnPurchaseFailed: FAIL. Product: 'noads', PurchaseFailureReason: PaymentDeclined"));
        Assert.True(Obj("NoAds").activeSelf);
        LoseRun();
        Run("click Continue");
        Assert.Equal(1, Lines("ad: rewardedVideo, Finished"));
    }

    [Fact]
    public void CompletedPurchaseSavesTheFlagHidesNoAdsAndSparesAds()
    {
        // A prefs file is used so that the later restart reloads the saved purchase flag.
        var file = Path.GetTempFileName();
        Program.Start("10", file);
        var noads = new Product { definition = new ProductDefinition { id = "noads" } };
        // ProcessPurchase is called directly with a hand-built noads product, bypassing the store
        // flow.
        Assert.Equal(PurchaseProcessingResult.Complete, Obj("IAP").GetComponent<IAPManager>().ProcessPurchase(new PurchaseEventArgs { purchasedProduct = noads }));
        Assert.Equal(1, PlayerPrefs.GetInt("NoAdsPurchased"));
        Assert.False(Obj("NoAds").activeSelf);
        LoseRun();
        Run("click Continue");
        // With the flag set, Continue resumes time without printing a rewarded-ad line.
        Assert.Equal(0, Lines("ad: rewardedVideo, Finished"));
        Assert.Equal(1f, Time.timeScale);
        Program.Start("10", file);
        Assert.False(Obj("NoAds").activeSelf);
        PassLevel();
        // Passing a level after the restart prints no video-ad line.
        Assert.DoesNotContain("ad: video", printed.ToString());
    }

    [Fact]
    public void MuteTogglesAndHoldsAcrossLoads()
    {
        // Muting sets the volume to 0; the setting survives a scene reload, and the button then
        // shows its muted tint.
        Run("click Mute");
        Assert.Equal(0f, Obj("Mute").GetComponent<AudioSource>().volume);
        SceneManager.LoadScene("10");
        Run("frames 2");
        Assert.Equal(0f, Obj("Mute").GetComponent<AudioSource>().volume);
        Assert.Equal(.2113098f, Obj("Mute").GetComponent<Image>().color.g);
        Run("click Mute");
        Assert.Equal(1f, Obj("Mute").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void CameraButtonTogglesTheCameras()
    {
        // Each click swaps which of the two cameras is enabled.
        Run("click Camera");
        Assert.True(Obj("GateCamera").GetComponent<Camera>().enabled);
        Assert.False(Obj("CubesCamear").GetComponent<Camera>().enabled);
        Run("click Camera");
        Assert.False(Obj("GateCamera").GetComponent<Camera>().enabled);
        Assert.True(Obj("CubesCamear").GetComponent<Camera>().enabled);
    }

    [Fact]
    public void TwitterOpensTheStudioPage()
    {
        // The button's page is printed by the host rather than opened.
        Run("click Twitter");
        Assert.Equal(1, Lines("open URL: https://twitter.com/ExampleStudio"));
    }

    [Fact]
    public void PlaceHerePutsItsCubeOnTheFloor()
    {
        // The object named Cube ends at (3, 0, 1), resting at y 0.
        var p = Obj("Cube").transform.position;
        Assert.Equal((3f, 0f, 1f), (p.x, p.y, p.z));
    }
}
