/*
 * Checks the car's network side: offline the car is the player's own and sends nothing. After the
 * online command, a second car named OtherPlayer mirrors the player's car. Heard listens on
 * Engine.MessageSent to record outgoing messages. The online test dresses the car in the garage
 * first, so the copy can be compared part by part with what was saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static MenuTests;

// Car's online part through the Photon stand-in: offline by default, the other player's copy after `online`.
public class OnlineTests
{
    /// <summary>
    /// Collects the name of every message aimed at an object named OtherPlayer, and of every
    /// message whose name starts with Send. The list keeps filling as the game runs, so call this
    /// before the actions to watch.
    /// </summary>
    static List<string> Heard()
    {
        var heard = new List<string>();
        Engine.MessageSent += (target, name, args) => { if (target.name == "OtherPlayer" || name.StartsWith("Send")) heard.Add(name); };
        return heard;
    }

    [Fact]
    public void OfflineTheCarIsThePlayersOwnAndSendsNothing()
    {
        Play.Start();
        // The listener is attached before the track loads, so messages sent while loading are
        // counted too.
        var heard = Heard();
        Play.Start("City1", newGame: false);
        Play.Run("key W 50");
        var car = Play.Find<Car>();
        Assert.True(car.isMine);
        Assert.False(car.isOnline);
        Assert.DoesNotContain("SendData", heard);
        Assert.DoesNotContain("SendPlayerInfo", heard);
    }

    [Fact]
    public void OnlineTheOtherPlayersCopyWearsYourCarAndFollowsIt()
    {
        Play.Start();
        // The name is saved before going online so the copy's name tag can be checked.
        PlayerPrefs.SetString("PlayerName", "Ace");
        // Before connecting and loading the first track, the rims are painted, gold-bought wheels
        // are fitted and the drop is lowered.
        Play.Run("MenuNew.SelectPart 2", "MenuNew.SetWheelsPaint", "MenuNew.NextPart", "MenuNew.InstallPart",
            "MenuNew.SelectPart 3", "MenuNew.NextPart", "MenuNew.InstallPartGOLD",
            "MenuNew.GoSuspensionMode", "slide Drop -0.1", "MenuNew.GoBack", "online", "MenuNew.GoTracks", "MenuNew.SelectTrack", "wait 30");
        var mine = Named("Hachi(Clone)").GetComponent<Car>();
        var copy = Named("OtherPlayer").GetComponent<Car>();
        Assert.True(mine.isOnline);
        Assert.False(copy.isMine);
        // The copy is driven by received data: it is kinematic and has no active collider or
        // headlights.
        Assert.True(copy.GetComponent<Rigidbody>().isKinematic);
        Assert.False(copy.GetComponent<BoxCollider>().enabled);
        Assert.False(copy.transform.Find("Headlights").gameObject.activeSelf);
        Assert.Equal("Ace", copy.transform.Find("PlayerInfo(Clone)/name").GetComponent<TextMesh>().text);
        // The rims colour, the rims variant and the 0.11 suspension distance from the -0.1 drop
        // all reach the copy.
        Assert.Equal(Color.white, copy.RimsColor);
        Assert.True(copy.transform.Find("FL/Wheel/WHEEL/Rims").GetChild(1).gameObject.activeSelf);
        Assert.Equal(0.11f, copy.FL.suspensionDistance, 3);

        // After 100 frames of throttle, the copy stays within 2 units of the car and matches its
        // steer angle.
        Play.Run("key W 100");
        Assert.True(mine.transform.position.z > 5f);
        Assert.True(Vector3.Distance(mine.transform.position, copy.transform.position) < 2f);
        Assert.Equal(mine.FL.steerAngle, copy.FL.steerAngle);
        Assert.True(copy.transform.Find("Model").gameObject.activeSelf);

        // The follow camera is switched off so it stays where it is put, 500 units along z.
        Camera.main.GetComponent<CAM>().enabled = false;
        Camera.main.transform.position = new Vector3(0, 0, 500);
        Play.Run("wait 1");
        // With the camera that far away, the copy hides its model and shadow.
        Assert.False(copy.transform.Find("Model").gameObject.activeSelf);
        Assert.False(copy.transform.Find("shadow").gameObject.activeSelf);
    }
}
