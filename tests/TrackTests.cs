/*
 * Loads a track scene directly and drives the car with held keys. It checks speed, gearbox,
 * brakes, steering, drift, launch control, turbo, dashboard, cameras and graphics level. Car and
 * Forward look the car up in the loaded scene on each access, so they stay valid after every
 * Play.Start. Tests that compare two runs restart the track so both begin alike.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static MenuTests;

// The tracks (City1, City2, City3): driving the car on the physics stand-in, its dashboard, cameras and graphics.
public class TrackTests
{
    static Car Car { get { return Play.Find<Car>(); } }
    /// <summary>
    /// The body velocity in the car's own frame; z is the speed along the nose, negative when
    /// reversing.
    /// </summary>
    static float Forward { get { return Car.transform.InverseTransformDirection(Car.GetComponent<Rigidbody>().velocity).z; } }

    [Fact]
    public void ThrottleSpeedsTheCarUpAndTheAutoGearboxShiftsUp()
    {
        Play.Start("City1");
        Assert.Equal("Player", Car.tag);
        Play.Run("key W 100");
        Assert.InRange(Car.Speed, 20f, 40f);
        // Divides wheel rpm by the rpm pure rolling would give: forward speed over circumference
        // is revolutions per second, times 60 per minute. At 10 units per second and radius 0.3,
        // 10 / 1.885 × 60 ≈ 318 rpm. The rear wheel must stay within 2 percent of that, so it is
        // neither spinning nor locked.
        Assert.InRange(Car.RL.rpm / (Forward / (2f * Mathf.PI * Car.RL.radius) * 60f), 0.98f, 1.02f);
        Play.Run("key W 150");
        Assert.True(Car.gear >= 2);
        // The car stays level and at height 0 on the flat track.
        Assert.Equal(Vector3.zero, Car.transform.eulerAngles);
        Assert.Equal(0f, Car.transform.position.y);
    }

    [Fact]
    public void WithTheAutoGearboxOffTheShiftKeysChangeGear()
    {
        Play.Start("City1");
        // G switches the automatic gearbox off, so 250 frames of throttle leave the car in first.
        Play.Run("key G 1", "key W 250");
        Assert.False(Car.AutoGearBox);
        Assert.Equal(1, Car.gear);
        // LeftShift shifts up and LeftControl shifts down; each is given 5 frames to take effect.
        Play.Run("key LeftShift 1", "wait 5");
        Assert.Equal(2, Car.gear);
        Play.Run("key LeftControl 1", "wait 5");
        Assert.Equal(1, Car.gear);
    }

    [Fact]
    public void BrakeSlowsTheCarMoreThanRollingAndAtRestReverses()
    {
        Play.Start("City1");
        // The first run coasts for 25 frames after the throttle to measure rolling speed. The
        // restarted run brakes for the same 25 frames and must end at least 10 slower, with the
        // brake lights on.
        Play.Run("key W 150", "wait 25");
        float rolled = Car.Speed;
        Play.Start("City1");
        Play.Run("key W 150", "key S 25");
        Assert.True(Car.Speed < rolled - 10f);
        Assert.True(Car.Brakes.activeSelf);
        // Holding brake from rest selects reverse and backs the car up faster than 2 units per
        // second, shown as R.
        Play.Run("key S 150");
        Assert.Equal(-1, Car.gear);
        Assert.True(Forward < -2f);
        Assert.Contains("Gear: R", Play.Run("show"));
    }

    [Fact]
    public void SteeringTurnsTheCarOnlyAsItRolls()
    {
        Play.Start("City1");
        // Steering at rest turns the front wheels past 20 degrees but leaves the heading at 0.
        Play.Run("key D 50");
        Assert.True(Car.FL.steerAngle > 20f);
        Assert.Equal(0f, Car.transform.eulerAngles.y);
        Play.Run("key W 150", "key W,D 50");
        // Euler angles run from 0 to 360. Turning right lands between 10 and 90; the later left
        // turn goes past straight and reads 270 to 350, which is 10 to 90 degrees left.
        Assert.InRange(Car.transform.eulerAngles.y, 10f, 90f);
        Play.Run("key W,A 100");
        Assert.InRange(Car.transform.eulerAngles.y, 270f, 350f);
    }

    [Fact]
    public void HandbrakeLetsTheRearSlideIntoADrift()
    {
        WheelHit left, right;
        Play.Start("City1");
        // In the baseline run without the handbrake, the rear wheel grips with sideways slip
        // within ±0.4, and its heading is kept for comparison.
        Play.Run("key W 200", "key D 30", "key W,D 30");
        Car.RL.GetGroundHit(out left);
        Assert.InRange(left.sidewaysSlip, -0.4f, 0.4f);
        float gripped = Car.transform.eulerAngles.y;

        Play.Start("City1");
        // Space held while steering applies the handbrake. Both rear wheels must then slip beyond
        // 0.4, the drift angle must exceed 15 degrees, the heading must turn at least 10 degrees
        // further, and speed must stay at least 20.
        Play.Run("key W 200", "key D,Space 30", "key W,D 30");
        Assert.True(Car.RL.GetGroundHit(out left));
        Assert.True(Car.RR.GetGroundHit(out right));
        Assert.True(Mathf.Abs(left.sidewaysSlip) > 0.4f && Mathf.Abs(right.sidewaysSlip) > 0.4f);
        Assert.True(Mathf.Abs(Car.drift_angle) > 15f);
        Assert.True(Car.transform.eulerAngles.y > gripped + 10f);
        Assert.True(Car.Speed >= 20f);
    }

    [Fact]
    public void LaunchControlHoldsTheRevsInNeutral()
    {
        Play.Start("City1");
        // Switches to manual, shifts down to neutral (gear 0), then L turns launch control on
        // before the throttle.
        Play.Run("key G 1", "key LeftControl 1", "wait 5", "key L 1", "key W 60");
        Assert.Equal(0, Car.gear);
        Assert.True(Car.LaunchControl);
        // Revs are held to a pitch of 0.5 to 0.8 while the car stays put; pressing L again
        // releases them past 0.9.
        Assert.InRange(Car.RevEngineSound.pitch, 0.5f, 0.8f);
        Assert.Equal(0f, Car.Speed);
        Play.Run("key L 1", "key W 60");
        Assert.True(Car.RevEngineSound.pitch > 0.9f);
    }

    [Fact]
    public void TurboSpoolsUpUnderThrottleAndFallsWhenItLifts()
    {
        Play.Start();
        // Car index 1 is saved before loading the track, so the second car spawns.
        PlayerPrefs.SetInt("Car", 1);
        Play.Start("City1", newGame: false);
        Assert.Equal("Silvia(Clone)", Car.name);
        Play.Run("key W 200");
        // Under throttle both turbo sounds rise; ten frames with no key held must at least halve
        // the full-boost volume.
        Assert.True(Car.TurboSound.volume > 0.15f && Car.FullBoostSound.volume > 0.3f);
        float boost = Car.FullBoostSound.volume;
        Play.Run("wait 10");
        Assert.True(Car.FullBoostSound.volume < boost / 2f);
    }

    [Fact]
    public void TheCarOnTheTrackWearsWhatTheGarageSaved()
    {
        Play.Start();
        // Paints the body, buys the second bumper with code cash, buys the next engine, and sets
        // drop 0.1, camber 5 and sensitivity 1.5 before racing the first track.
        Play.Run("MenuNew.SelectPart 2", "MenuNew.NextPart", "MenuNew.NextPart", "MenuNew.InstallPart");
        Play.Run("MenuNew.Console_SetCode DRIFTCASH", "MenuNew.Console_Ok", "MenuNew.SelectPart 4", "MenuNew.NextPart", "MenuNew.InstallPart");
        Play.Run("MenuNew.GoEngineMode", "MenuNew.NextEngine", "MenuNew.SelectEngine");
        Play.Run("MenuNew.GoSuspensionMode", "slide Drop 0.1", "slide Camber 5", "slide Sensitivity 1.5");
        Play.Run("MenuNew.GoTracks", "MenuNew.SelectTrack", "wait 30");

        Assert.Equal("City1", Application.loadedLevelName);
        Assert.Equal(PlayerPrefs.GetFloat("Hachi(Clone)BodyColorG"), Car.BodyColorMaterial.color.g);
        Assert.True(Named("FrontBumpers1").activeSelf);
        Assert.Equal("SR20DET", Car.CurrentEngine);
        // Drop 0.1 gives a distance of 0.31, and the wheel model sits 0.15 to 0.16 below the
        // front-left wheel collider.
        Assert.Equal(0.31f, Car.FL.suspensionDistance, 3);
        Assert.InRange(Car.FL.transform.position.y - Car.transform.Find("FL/Wheel").position.y, 0.15f, 0.16f);
        Assert.Equal(354f, Car.transform.Find("FL").localEulerAngles.z, 2);
        // The sensitivity slider value reaches the car as sens.
        Assert.Equal(1.5f, Car.sens);
    }

    [Fact]
    public void DashboardShowsSpeedGearRpmBoostAndTheRunningTime()
    {
        Play.Start("City2");
        var dash = Play.Find<Dash>();
        float idle = dash.rpm_arrow.localEulerAngles.z;
        var shown = Play.Run("key W 100", "show");
        // The dashboard prints speed as Car.Speed × 1.4 with no decimals, so 20 prints as 28.
        Assert.Contains("Speed: " + (Car.Speed * 1.4f).ToString("F0"), shown);
        Assert.Contains("Gear: 1", shown);
        Assert.Contains("TotalTime: 00:02:", shown);
        Assert.NotEqual(idle, dash.rpm_arrow.localEulerAngles.z);
        // The boost bar sits at 180 degrees at this point.
        Assert.Equal(180f, dash.boost_bar.localEulerAngles.z, 0);
        Assert.Contains("Gear: N", Play.Run("key G 1", "key LeftControl 1", "wait 5", "show"));
    }

    [Fact]
    public void MainCameraFollowsTheCarAndCSwitchesToTheInsideView()
    {
        Play.Start("City3");
        Play.Run("key W 150");
        var cam = Camera.main;
        // Vector from the camera to the car's CAM point. A horizontal length of 5 to 8 and a
        // positive dot with the car's forward place the camera behind the car.
        var behind = Car.transform.Find("CAM").position - cam.transform.position;
        Assert.InRange(new Vector3(behind.x, 0, behind.z).magnitude, 5f, 8f);
        Assert.True(Vector3.Dot(behind, Car.transform.forward) > 0f);
        Assert.Equal(50f, cam.fieldOfView);

        // C parents the camera to the car's FPS point at zero offset, sets the view to 60 and
        // turns the follow script off; a second press restores all three.
        Play.Run("key C 1");
        Assert.Same(Car.transform.Find("FPS"), cam.transform.parent);
        Assert.Equal(Vector3.zero, cam.transform.localPosition);
        Assert.Equal(60f, cam.fieldOfView);
        Assert.False(cam.GetComponent<CAM>().enabled);

        Play.Run("key C 1");
        Assert.Null(cam.transform.parent);
        Assert.Equal(50f, cam.fieldOfView);
        Assert.True(cam.GetComponent<CAM>().enabled);
    }

    [Fact]
    public void GraphicsLevelZeroWhenNoneIsSavedAndTwoTurnsTonemappingOn()
    {
        Play.Start("City1");
        // With no GraphicsLevel saved, level 0 applies: far clip 300, tonemapping and overlay off,
        // no anti-aliasing.
        Assert.Equal(300f, Camera.main.farClipPlane);
        Assert.False(Camera.main.GetComponent<Tonemapping>().enabled);
        Assert.False(Camera.main.GetComponent<ScreenOverlay>().enabled);
        Assert.Equal(0, QualitySettings.antiAliasing);
        // Saving level 2 and reloading raises the far clip to 400, turns tonemapping on and sets
        // anti-aliasing to 2.
        PlayerPrefs.SetInt("GraphicsLevel", 2);
        Play.Start("City1", newGame: false);
        Assert.Equal(400f, Camera.main.farClipPlane);
        Assert.True(Camera.main.GetComponent<Tonemapping>().enabled);
        Assert.Equal(2, QualitySettings.antiAliasing);
    }
}
