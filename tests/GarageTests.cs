/*
 * Drives the garage screens of the menu scene through Play and checks three things: what the menu
 * prints, what the car wears, and what PlayerPrefs and ObscuredPrefs hold afterwards. Every test
 * starts a new game with 1000 cash and 5 gold, so each price shows up as an exact drop in those
 * totals. Rich tops up the bank with the console cash code before buys that would otherwise be
 * refused. Play.Start(newGame: false) reloads the scene over the saved prefs to show what
 * persists.
 */
using UnityEngine;
using Xunit;
using static MenuTests;

// The garage of MenuNew ("menu"): looking the car over, parts, paint, cars, engines, suspension and tracks.
public class GarageTests
{
    /// <summary>
    /// Looked up on every access, so it always refers to the MenuNew in the scene loaded most
    /// recently rather than one from an earlier load.
    /// </summary>
    static MenuNew Menu { get { return Play.Find<MenuNew>(); } }
    /// <summary>
    /// True while the named object's AudioSource is playing; the error sound is checked this way
    /// right after a refused buy.
    /// </summary>
    static bool Playing(string sound) { return Named(sound).GetComponent<AudioSource>().isPlaying; }

    /// <summary>
    /// Adds the console cash code's 100000 to the bank, so a new game's 1000 becomes 101000. It
    /// then stops the error sound, so later Playing("Click_Error") checks only see sounds made
    /// after this call.
    /// </summary>
    static void Rich()
    {
        Play.Run("MenuNew.Console_SetCode DRIFTCASH", "MenuNew.Console_Ok");
        Named("Click_Error").GetComponent<AudioSource>().Stop();
    }

    [Fact]
    public void SelectionPlacesThePartLabelsOnScreenAndDragTurnsTheCamera()
    {
        Play.Start();
        Play.Run("MenuNew.GoSelection", "wait 20");
        Assert.True(Named("Selection").activeSelf);
        Assert.Contains("LabelText0: WHEELS", Play.Run("show"));
        // The wheels' world position is projected to screen pixels, and its label must sit within
        // 20 pixels of that point.
        Vector2 onScreen = Camera.main.WorldToScreenPoint(Named("WHEELS").transform.position);
        Assert.True(Vector3.Distance(onScreen, Named("Label0").transform.position) < 20f);

        // Any change in the pivot's yaw after the drag counts as the camera turning.
        var turned = Named("CameraPivot").transform.eulerAngles.y;
        Play.Run("drag 4 0 10");
        Assert.NotEqual(turned, Named("CameraPivot").transform.eulerAngles.y);
        Assert.False(Named("Finger").activeSelf);

        Play.Run("MenuNew.GoBack");
        Assert.True(Menu.MainMenuMode);
    }

    [Fact]
    public void PartsAreTriedPricedBoughtAndPutBack()
    {
        Play.Start();
        // Part index 4 is the front bumper: the camera target confirms it, and the stock variant
        // shows STOCK instead of a price.
        Play.Run("MenuNew.SelectPart 4");
        Assert.Equal("FrontBumper", Menu.CamTarget.name);
        Assert.Contains("Price: STOCK", Play.Run("show"));
        // NextPart previews variant 1 at once: its object turns on and the stock one turns off
        // before anything is paid.
        var shown = Play.Run("MenuNew.NextPart", "show");
        Assert.Contains("Price: 900 CR", shown);
        Assert.Contains("PriceGold: 4 GLD", shown);
        Assert.True(Named("FrontBumpers1").activeSelf);
        Assert.False(Named("FrontBumpers0").activeSelf);
        // Paying cash takes 900 from 1000, leaving 100.
        Play.Run("MenuNew.InstallPart");
        Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
        // Coming back to the same variant now shows OWNED in place of a price.
        Assert.Contains("Price: OWNED", Play.Run("MenuNew.SelectPart 4", "MenuNew.NextPart", "show"));

        // Part 3 is the wheels, as the rims check after the restart shows. Its cash price is more
        // than the 100 left, so the buy is refused with the error sound and no charge.
        Play.Run("MenuNew.GoBack", "MenuNew.SelectPart 3", "MenuNew.NextPart", "MenuNew.InstallPart");
        Assert.True(Playing("Click_Error"));
        Assert.Equal(100, PlayerPrefs.GetInt("Cash"));
        // The same variant bought with gold takes all 5 gold, leaving 0.
        Play.Run("MenuNew.InstallPartGOLD");
        Assert.Equal(0, ObscuredPrefsGold());

        // Previewing a wing and leaving with GoBack without installing puts the installed stock
        // wing back on show.
        Play.Run("MenuNew.SelectPart 7", "MenuNew.NextPart", "MenuNew.GoBack");
        Assert.True(Named("Wings0").activeSelf);
        Assert.False(Named("Wings1").activeSelf);

        // Reloading over the saved prefs shows that both purchases persisted: bumper variant 1 and
        // rims variant 1.
        Play.Start(newGame: false);
        Assert.True(Named("FrontBumpers1").activeSelf);
        Assert.True(Named("Rims").transform.GetChild(1).gameObject.activeSelf);

        // Putting the stock part back is free, with cash or gold.
        Rich();
        // SelectPart alone leaves variant 0 chosen, so these installs put the stock parts back.
        // Cash is compared with the amount read just before, and the per-car keys return to 0.
        int cash = PlayerPrefs.GetInt("Cash");
        Play.Run("MenuNew.SelectPart 4", "MenuNew.InstallPart", "MenuNew.SelectPart 3", "MenuNew.InstallPartGOLD");
        Assert.Equal(cash, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(0, PlayerPrefs.GetInt("Hachi(Clone)FrontBumper"));
        Assert.Equal(0, PlayerPrefs.GetInt("Hachi(Clone)Wheel"));
        Assert.False(Playing("Click_Error"));
    }

    /// <summary>
    /// Gold is stored through ObscuredPrefs, not PlayerPrefs, so it is read back through that
    /// class.
    /// </summary>
    static int ObscuredPrefsGold() { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Gold"); }

    [Fact]
    public void PaintIsTriedSavedAndKeptInTheRecentColours()
    {
        Play.Start();
        // Part 2 is paint; two NextPart steps reach colors[2] and preview it on the body material
        // at full metallic.
        Play.Run("MenuNew.SelectPart 2", "MenuNew.NextPart", "MenuNew.NextPart");
        Assert.Equal(Menu.colors[2], Menu.car.BodyColorMaterial.color);
        Assert.Equal(1f, Menu.car.BodyColorMaterial.GetFloat("_Metallic"));
        // Installing saves the colour under per-car keys ending in the channel letter, checked
        // here on G. The new colour fills recent slot 0, and slot 1 holds colors[1].
        Play.Run("MenuNew.InstallPart");
        Assert.Equal(Menu.colors[2].g, PlayerPrefs.GetFloat("Hachi(Clone)BodyColorG"));
        Assert.Equal(Menu.colors[2].g, PlayerPrefs.GetFloat("RecentBodyColorG0"));
        Assert.Equal(Menu.colors[1].g, PlayerPrefs.GetFloat("RecentBodyColorG1"));

        // Picking recent slot 1 applies and saves that colour straight away, with no InstallPart.
        Play.Run("MenuNew.SelectPart 2", "MenuNew.LoadFromRecentColor 1");
        Assert.Equal(Menu.colors[1].g, PlayerPrefs.GetFloat("Hachi(Clone)BodyColorG"));

        // SetWheelsPaint points the paint picker at the rims; one NextPart reaches colors[1],
        // whose saved G channel is 1.
        Play.Run("MenuNew.SelectPart 2", "MenuNew.SetWheelsPaint", "MenuNew.NextPart", "MenuNew.InstallPart");
        Assert.Equal(Menu.colors[1], Menu.car.RimsColor);
        Assert.Equal(1f, PlayerPrefs.GetFloat("Hachi(Clone)RimsColorG"));
    }

    [Fact]
    public void CarsAreSpawnedPricedAndBoughtAsThePlayersCar()
    {
        Play.Start();
        // Part 1 is the car itself; the wait gives the next car time to spawn before its name and
        // price are read.
        var shown = Play.Run("MenuNew.SelectPart 1", "MenuNew.NextPart", "wait 30", "show");
        Assert.Contains("CarName: Silvia", shown);
        Assert.Contains("Price: 12000 CR", shown);
        // 12000 is more than the starting 1000, so the buy is refused and the saved car index
        // stays 0.
        Play.Run("MenuNew.InstallPart");
        Assert.True(Playing("Click_Error"));
        Assert.Equal(0, PlayerPrefs.GetInt("Car"));

        // With 101000 in the bank the buy leaves 89000, and the saved car index makes the reload
        // spawn that car.
        Rich();
        Play.Run("MenuNew.InstallPart");
        Assert.Equal(89000, PlayerPrefs.GetInt("Cash"));
        Play.Start(newGame: false);
        Assert.Contains("CarName: Silvia", Play.Run("show"));
    }

    [Fact]
    public void EnginesAreShownBoughtAndPicked()
    {
        Play.Start();
        // NextEngine steps from the stock engine to the next one and prints its name, power and
        // price.
        var shown = Play.Run("MenuNew.GoEngineMode", "MenuNew.NextEngine", "show");
        Assert.Contains("EngineName: SR20DET", shown);
        Assert.Contains("EnginePower: 210 HP", shown);
        Assert.Contains("EnginePrice: 6000 CR", shown);
        Play.Run("MenuNew.SelectEngine");
        Assert.True(Playing("Click_Error"));

        // After Rich the engine list is opened again; 101000 - 6000 = 95000.
        Rich();
        Play.Run("MenuNew.GoEngineMode", "MenuNew.NextEngine", "MenuNew.SelectEngine");
        Assert.Equal(95000, PlayerPrefs.GetInt("Cash"));
        // After the reload the car carries the bought engine and its power, and that engine now
        // shows OWNED.
        Play.Start(newGame: false);
        Assert.Equal("SR20DET", Menu.car.CurrentEngine);
        Assert.Equal(210, Menu.car.SHP);
        Assert.Contains("EnginePrice: OWNED", Play.Run("MenuNew.GoEngineMode", "MenuNew.NextEngine", "show"));
        // Stepping back to the stock engine and selecting it saves the stock engine's name for the
        // car.
        Play.Run("MenuNew.PrevEngine", "MenuNew.SelectEngine");
        Assert.Equal("I4 Stock", PlayerPrefs.GetString("Hachi(Clone)Engine"));
    }

    [Fact]
    public void SuspensionSlidersMoveTheWheelsAndAreSavedForTheCar()
    {
        Play.Start();
        // Camber 5, drop -0.1 and radius 0.1 are set by slider, then GoBack leaves the mode before
        // the wheel is inspected.
        Play.Run("MenuNew.GoSuspensionMode", "slide Camber 5", "slide Drop -0.1", "slide Radius 0.1", "MenuNew.GoBack");
        var wheel = Menu.car.transform.Find("FL");
        // A camber of 5 shows on the front-left wheel as a z angle of 354 degrees, compared to 2
        // decimal places.
        Assert.Equal(354f, wheel.localEulerAngles.z, 2);
        Assert.Equal(0.89f, wheel.localScale.y, 3);
        // A drop of -0.1 gives a suspension distance of 0.11, and the track test's drop of 0.1
        // gives 0.31. Both fit a distance of 0.21 plus the drop.
        Assert.Equal(0.11f, Menu.car.FL.suspensionDistance, 3);
        Assert.Equal(5f, PlayerPrefs.GetFloat("Hachi(Clone)Camber"));
        Assert.Equal(-0.1f, PlayerPrefs.GetFloat("Hachi(Clone)Drop"));
    }

    [Fact]
    public void TracksAreRacedWhenOwnedAndBoughtWhenNot()
    {
        Play.Start();
        // An owned track prints its own name in the price field and RACE on the button; the first
        // track starts owned.
        var shown = Play.Run("MenuNew.GoTracks", "show");
        Assert.Contains("TrackPrice: City1", shown);
        Assert.Contains("GoTrack: RACE", shown);
        // Two steps forward reach the third track, which is not owned, so it shows 15000 and BUY.
        shown = Play.Run("MenuNew.NextTrack", "MenuNew.NextTrack", "show");
        Assert.Contains("TrackPrice: 15000 CR", shown);
        Assert.Contains("GoTrack: BUY", shown);
        Play.Run("MenuNew.SelectTrack");
        Assert.True(Playing("Click_Error"));

        Rich();
        // With 101000 the buy leaves 86000, marks Track2 as owned and loads City3 after one frame,
        // so track index 2 is that scene.
        Play.Run("MenuNew.SelectTrack", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("Track2"));
        Assert.Equal(86000, PlayerPrefs.GetInt("Cash"));
        Assert.Equal("City3", Application.loadedLevelName);
    }
}
