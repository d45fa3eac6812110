/*
 * Drives the City1 scene through Play's text commands and checks what happens around the car: the
 * drift score and the cash it earns, cash pickups, crash effects and dents, the free cameras, and
 * the recorded line the ghost follows. Each test starts the scene with Play.Start and feeds it
 * key, wait, drag or scroll commands step by step. It then reads scene objects, PlayerPrefs and
 * the text that "show" prints. Car and Score are looked up again on each use, so they follow the
 * scene after a restart or reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuTests;

// The track's pieces around the car: drift score, cash pickups, crashes, free cameras, the recorded drift and its ghost.
public class DriftTests
{
    /// <summary>
    /// Found again on every read, so after Play.Start or a level load it gives the new scene's car
    /// rather than the old one.
    /// </summary>
    static Car Car { get { return Play.Find<Car>(); } }
    static DriftScore Score { get { return Play.Find<DriftScore>(); } }

    // Into a drift to the right at speed: the handbrake kicks the rear out and the throttle holds it.
    static readonly string[] Entry = { "key W 200", "key W,D,Space 25" };

    /// <summary>
    /// Runs the command once per check until done holds, and returns how many runs that took, which
    /// is 0 if done already holds. There is no limit, so a condition that never becomes true keeps
    /// it running.
    /// </summary>
    static int Until(Func<bool> done, string command = "wait 1")
    {
        int n = 0;
        for (; !done(); n++) Play.Run(command);
        return n;
    }

    /// <summary>
    /// Catches only messages sent after this call. The list fills as later Play.Run calls deliver
    /// them, and the handler stays attached to Engine.MessageSent.
    /// </summary>
    static List<string> Heard(Component target)
    {
        var heard = new List<string>();
        Engine.MessageSent += (to, name, args) => { if (to == target) heard.Add(name); };
        return heard;
    }

    [Fact]
    public void AHeldDriftScoresGrowsItsComboAndIsBankedAsCashWithTheAchievementFading()
    {
        Play.Start("City1");
        // Entry holds W for 200 steps to build speed, then steers right with the handbrake for 25.
        // Thirty more steps of throttle hold the slide before the score text is read.
        var shown = Play.Run(Entry.Concat(new[] { "key W 30", "show" }).ToArray());
        Assert.True(Score.drifting);
        Assert.Contains("Bonus: DRIFT!", shown);
        Assert.Contains("Combo: x1", shown);
        Play.Run("key W 50");
        for (int i = 0; i < 8; i++) Play.Run("key W,D,Space 3", "key W 30"); // taps of the handbrake keep it sliding
        shown = Play.Run("show");
        Assert.Contains("sec DRIFT!", shown);
        Assert.Contains("Combo: x2", shown);

        // The achievement appears only once the drift ends. Its panel's alpha starts at 1, is
        // part-faded 100 steps later, and the panel is hidden 40 steps after that.
        Until(() => !Score.drifting);
        Assert.Contains("Achievement: 6 sec DRIFT", Play.Run("show"));
        var panel = Named("AchievementPanel").GetComponent<CanvasGroup>();
        Assert.Equal(1f, panel.alpha);
        Play.Run("wait 100");
        Assert.InRange(panel.alpha, 0.1f, 0.9f);
        Play.Run("wait 40");
        Assert.False(panel.gameObject.activeSelf);
        // Nothing is banked 140 steps after the drift, but by 160 the score is paid at one per 50
        // points. A score of 349 pays 6, so cash > 6 needs at least 350.
        Assert.Equal(0, PlayerPrefs.GetInt("Cash"));

        Play.Run("wait 20");
        int cash = Score.all_score / 50;
        Assert.True(cash > 6);
        Assert.Equal(cash, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(cash, PlayerPrefs.GetInt("LastRacePrize"));
        Assert.Contains("CashEarned: Cash Earned: " + cash + "$", Play.Run("show"));
    }

    [Fact]
    public void AShortDriftGetsNoSecondsBonusNorAchievementAndIsBankedOnlyThreeSecondsAfterIt()
    {
        Play.Start("City1");
        Play.Run(Entry.Concat(new[] { "key W 60" }).ToArray());
        Until(() => !Score.drifting);
        // temp_score still holds the unbanked drift score here. At 140 steps nothing has been
        // paid; by 155 steps it has been reset to 0 and added to Cash.
        Assert.True(Score.temp_score > 50);
        Assert.DoesNotContain("sec DRIFT", Play.Run("show"));
        Play.Run("wait 140");
        Assert.False(Named("AchievementPanel").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Cash"));
        Play.Run("wait 15");
        Assert.Equal(0, Score.temp_score);
        Assert.Equal(Score.all_score / 50, PlayerPrefs.GetInt("Cash"));
    }

    [Fact]
    public void DrivingIntoACashPickupPaysItsAmountOnceShowsItRisingAndItGoes()
    {
        Play.Start("City1");
        // The pickup with the lowest z. Holding W one step at a time stops as soon as it is taken,
        // so Cash is read right at payment.
        var item = UnityEngine.Object.FindObjectsOfType<CashItem>().OrderBy(c => c.transform.position.z).First();
        Until(() => !item.active, "key W 1");
        Assert.Equal(item.amount, PlayerPrefs.GetInt("Cash"));
        Assert.True(Named("notification_fx").GetComponent<AudioSource>().isPlaying);
        // The floating amount is parented to the main camera, and its local height grows over the
        // next 10 steps.
        Assert.Same(Camera.main.transform, item.info.transform.parent);
        float y = item.info.transform.localPosition.y;
        Assert.Contains("Info: " + item.amount + "$", Play.Run("wait 10", "show"));
        Assert.True(item.info.transform.localPosition.y > y);

        // The car comes back into it before it has gone: nothing more.
        Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // The car is stopped and placed 3.2 back and 1 down from the pickup, so it re-enters the
        // trigger within 30 steps. The message arrives, but Cash still holds a single payment.
        Car.transform.position = item.transform.position - new Vector3(0, 1, 3.2f);
        var heard = Heard(item);
        Play.Run("key W 30");
        Assert.Contains("OnTriggerEnter", heard);
        Assert.Equal(item.amount, PlayerPrefs.GetInt("Cash"));
        Play.Run("wait 150");
        // 150 steps later the pickup and its floating text are both destroyed.
        Assert.True(item == null && item.info == null);
    }

    [Fact]
    public void HittingTheMetalContainerMakesACrashThatGoesAfterThreeSecondsAndDentsTheBodyButACrawlDoesNot()
    {
        Play.Start("City1");
        // Car index 1 is saved and the scene is restarted without a new game, so the car spawned
        // is the one with visual damage.
        PlayerPrefs.SetInt("Car", 1);
        Play.Start("City1", newGame: false);
        Assert.True(Car.Visual_Damage);
        var body = Car.body_mesh.mesh.vertices;
        Until(() => Engine.SceneObjects().Any(g => g.name == "CrashFX(Clone)"), "key W 1");
        var sound = Named("CrashFX(Clone)").GetComponent<AudioSource>();
        Assert.True(sound.isPlaying && sound.clip.name.StartsWith("Crash"));
        var dented = Car.body_mesh.mesh.vertices;
        // The crash moves the first four mesh vertices and leaves all the rest unchanged.
        Assert.NotEqual(body.Take(4), dented.Take(4));
        Assert.Equal(body.Skip(4), dented.Skip(4)); // the rear, far from the hit, keeps its shape
        // The crash sound still exists at 148 steps and is gone at 150, which is the three seconds
        // in the test's name, or 50 steps a second.
        Play.Run("wait 148");
        Assert.True(sound != null);
        Play.Run("wait 2");
        Assert.True(sound == null);

        // On solid contact the physics stops the car at its last clear point with zero speed. The
        // next push from rest therefore raises a fresh OnCollisionEnter at crawling speed, which
        // spawns no crash effect and leaves the dented mesh as it was.
        var heard = Heard(Car);
        Play.Run("key W 20");
        Assert.Contains("OnCollisionEnter", heard);
        Assert.DoesNotContain(Engine.SceneObjects(), g => g.name == "CrashFX(Clone)");
        Assert.Equal(dented, Car.body_mesh.mesh.vertices);
    }

    [Fact]
    public void FlyCamTurnsWithTheMouseAndFliesWithTheKeysAndCameraMoveGoesWithTheAxes()
    {
        Cursor.visible = true;
        Play.Start("City1");
        Assert.False(Cursor.visible);
        var fly = Named("FlyCam").transform;
        var move = Named("Camera_Move").transform;
        Vector3 flyAt = fly.position, moveAt = move.position;
        // Fifty steps of W move FlyCam between 0.5 and 1 forward but move Camera_Move exactly 50,
        // one unit per step, compared to 3 decimal places.
        Play.Run("key W 50");
        Assert.InRange(fly.position.z - flyAt.z, 0.5f, 1f);
        Assert.Equal(moveAt.z + 50f, move.position.z, 3);
        Play.Run("key R 20");
        Assert.True(fly.position.y > flyAt.y + 0.2f);
        Play.Run("key D 30");
        Assert.Equal(moveAt.x + 30f, move.position.x, 3);

        // Dragging the mouse right turns FlyCam's yaw into the 1 to 90 degree range. The scroll
        // then sets its speed to 3, and F moves it down by more than 1.
        Play.Run("drag 20 0 10", "wait 10");
        Assert.InRange(fly.eulerAngles.y, 1f, 90f);
        flyAt = fly.position;
        Play.Run("scroll 0.2 10", "key F 30");
        Assert.Equal(3f, fly.GetComponent<FlyCam>().speed, 3);
        Assert.True(fly.position.y < flyAt.y - 1f);
    }

    [Fact]
    public void RRecordsThePlayersDriveIntoRecordedDriftAndTheGhostCarReplaysTheScenesLine()
    {
        Assert.DoesNotContain("Exception", Play.Start("City1"));
        var line = Play.Find<Recorded_Drift>();
        var ghost = Named("Ghost").GetComponent<Car>();
        Assert.True(ghost.AI && !ghost.CompareTag("Player"));
        Vector3[] positions = line.position_history;
        float[] throttle = line.throttle_history, steering = line.steering_history;
        int last = 0;
        for (int i = 0; i < 2; i++)
        {
            Play.Run("wait 150");
            // Single throws unless exactly one recorded sample matches the ghost's current inputs,
            // where the ghost's steering is the recorded value divided by 1.5. After each 150
            // steps the match must be more than 10 samples further on and within 4 units of that
            // sample's position.
            int k = Enumerable.Range(0, positions.Length).Single(j => throttle[j] == ghost.ThrottleValue && steering[j] / 1.5f == ghost.SteerValue);
            Assert.True(k > last + 10);
            Assert.InRange(Vector3.Distance(positions[k], ghost.transform.position), 0f, 4f);
            last = k;
        }

        // The first R starts recording and the second stops it. The 130 driven steps fill only the
        // first 15 to 25 samples, ending on full right steer, and the remaining samples stay zero.
        Play.Run("key R 1", "key W 100", "key W,D 30");
        Assert.Contains("recording", Play.Run("show Hachi(Clone)"));
        Play.Run("key R 1", "key W 50");
        Assert.False(Car.Recording);
        int n = Array.IndexOf(line.throttle_history, 0f);
        Assert.InRange(n, 15, 25);
        Assert.InRange(line.position_history[0].z, 0f, 0.5f);
        Assert.True(line.position_history[n - 1].z > 10f && line.steering_history[n - 1] == 1f);
        Assert.True(line.position_history.Skip(n).All(p => p == Vector3.zero));
        // The ghost still holds the same array the line held at the start of the test.
        Assert.Same(positions, ghost.position_history);

        // Whichever of its rims the ghost is given, it wears one.
        UnityEngine.Random.InitState(3);
        Application.LoadLevel("City1");
        Play.Run("wait 5");
        var rims = Named("Ghost").transform.Find("FL/Wheel/WHEEL/Rims");
        Assert.Single(Enumerable.Range(0, rims.childCount - 1), i => rims.GetChild(i).gameObject.activeSelf);
    }
}
