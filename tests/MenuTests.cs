/*
 * Tests the main menu: the starting bank, the daily bonus, the settings sliders, the cash console,
 * the music and exit. It also holds the Named helper that the garage, online, store and track
 * tests import. Each test begins with Play.Start on a new game and reads results from printed
 * text, scene objects and saved prefs. Restarts with newGame: false check what survives between
 * launches.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Scans every scene object for an exact name match and returns the first. LINQ's First throws
    /// InvalidOperationException when nothing matches, so a missing object fails the test at once.
    /// </summary>
    public static GameObject Named(string name) { return Engine.SceneObjects().First(g => g.name == name); }

    [Fact]
    public void FirstStartGivesTheStartingBankAndASecondStartKeepsTheProgress()
    {
        Play.Start();
        var shown = Play.Run("show");
        Assert.Contains("Cash: 1000 CR", shown);
        Assert.Contains("Gold: 5 GLD", shown);
        // Track0 and Track1 are owned from the start; Track2 is not.
        Assert.Equal(1, PlayerPrefs.GetInt("Track0"));
        Assert.Equal(1, PlayerPrefs.GetInt("Track1"));
        Assert.Equal(0, PlayerPrefs.GetInt("Track2"));
        Assert.Equal(1f, Named("Volume").GetComponent<Slider>().value);
        Assert.Equal(1f, Named("MusicVolume").GetComponent<Slider>().value);
        // The Finger object is active on a first launch and inactive after the reload below.
        Assert.True(Named("Finger").activeInHierarchy);

        // Claiming 500 makes the bank 1500, and the reload keeps that cash and the untouched 5
        // gold.
        Play.Run("MenuNew.ClaimDayBonus 500");
        Play.Start(newGame: false);
        shown = Play.Run("show");
        Assert.Contains("Cash: 1500 CR", shown);
        Assert.Contains("Gold: 5 GLD", shown);
        Assert.False(Named("Finger").activeInHierarchy);
    }

    [Fact]
    public void DailyBonusHighlightsTheDayToClaimAndIsClaimedOnceADay()
    {
        Play.Start();
        // LastBonus is set between two starts, so the reloaded bonus panel treats day 2 as the
        // last one claimed.
        PlayerPrefs.SetInt("LastBonus", 2);
        Play.Start(newGame: false);
        var shown = Play.Run("show");
        Assert.Contains("Day2State: CLAIMED", shown);
        // The day after the last claimed one is highlighted in colour (1, 0.8, 0), and later days
        // have their buttons disabled.
        Assert.Contains("Day3State: CLAIM NOW", shown);
        Assert.Contains("Day4State: WAITING..", shown);
        Assert.Equal(new Color(1f, 0.8f, 0f), Named("Day3").transform.Find("button").GetComponent<Image>().color);
        Assert.False(Named("Day4").transform.Find("button").GetComponent<Button>().enabled);

        // Claiming adds 500 to 1000, moves LastBonus to 3 and hides the panel; a reload straight
        // after keeps it hidden.
        Play.Run("MenuNew.ClaimDayBonus 500");
        Assert.Equal(1500, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(3, PlayerPrefs.GetInt("LastBonus"));
        Assert.False(Named("DayBonus").activeSelf);

        Play.Start(newGame: false);
        Assert.False(Named("DayBonus").activeSelf);
    }

    [Fact]
    public void TheFourthDayLeadsBackToTheFirst()
    {
        Play.Start();
        PlayerPrefs.SetInt("LastBonus", 3);
        // From day 3 the counter wraps to 0 instead of 4, and the 2000 claimed turns 1000 into
        // 3000.
        Play.Run("MenuNew.ClaimDayBonus 2000");
        Assert.Equal(0, PlayerPrefs.GetInt("LastBonus"));
        Assert.Equal(3000, PlayerPrefs.GetInt("Cash"));
    }

    [Fact]
    public void SettingsSlidersSaveTheVolumesAndSensitivity()
    {
        Play.Start();
        Play.Run("MenuNew.GoSettings", "wait 20");
        Assert.True(Named("Settings").activeSelf);
        // Each slider both saves its value and applies it: effects volume to AudioListener.volume,
        // music volume to the song's AudioSource.
        Play.Run("slide Volume 0.5", "slide MusicVolume 0.25", "slide Sensitivity 1.5");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal(0.25f, Play.Find<random_song>().GetComponent<AudioSource>().volume);
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("Sensitivity"));

        Play.Run("MenuNew.GoBack", "wait 30");
        Assert.True(Play.Find<MenuNew>().MainMenuMode);
        Assert.False(Named("Settings").activeSelf);
    }

    [Fact]
    public void ConsoleCashCodeAddsCashAndAnyOtherCodeIsAnError()
    {
        Play.Start();
        // A wrong code leaves the console open, plays the error sound and adds nothing.
        Play.Run("MenuNew.GoCosole", "MenuNew.Console_SetCode WRONG", "MenuNew.Console_Ok");
        Assert.True(Named("Console").activeSelf);
        Assert.True(Named("Click_Error").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1000, PlayerPrefs.GetInt("Cash"));

        // The cash code adds 100000: 1000 becomes 101000.
        var shown = Play.Run("MenuNew.Console_SetCode DRIFTCASH", "MenuNew.Console_Ok", "show");
        Assert.Contains("Cash: 101000 CR", shown);
    }

    [Fact]
    public void MusicIsMadeOnceStaysAcrossScenesAndChangesSong()
    {
        Play.Start();
        var music = Play.Find<random_song>().GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        var song = music.clip;

        // Reloading the menu must not create a second music object; the same AudioSource survives
        // the load.
        Application.LoadLevel("menu");
        Play.Run("wait 30");
        Assert.Single(Object.FindObjectsOfType<random_song>());
        Assert.Same(music, Play.Find<random_song>().GetComponent<AudioSource>());

        // ChangeSong switches to a different clip and keeps playing.
        Play.Run("MenuNew.ChangeSong");
        Assert.NotSame(song, music.clip);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        Play.Start();
        Play.Run("MenuNew.Exit");
        Assert.True(Engine.Quitting);
    }
}
