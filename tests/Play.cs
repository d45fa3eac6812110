/*
 * Runs the game for the tests. Start resets the engine and loads a scene; Run feeds commands to
 * Program; both return everything printed meanwhile. Engine state, console output and prefs are
 * shared across tests, so parallel runs are turned off for the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the example does: a scene, then the player's commands; returns what was printed.
public static class Play
{
    static Play() { Scenes.Register(); }

    /// <summary>
    /// newGame false keeps the saved prefs, so a reload shows what persisted. Platform, connection,
    /// random seed and the store's static controller are reset on every call so one test's settings
    /// do not leak into the next.
    /// </summary>
    public static string Start(string scene = "menu", bool newGame = true)
    {
        Engine.Reset();
        if (newGame) PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.WindowsEditor;
        PhotonNetwork.connected = false;
        UnityEngine.Random.InitState(7);
        // IAP keeps its controller in a private static field; clearing it by reflection makes the
        // next scene's IAP start without one.
        typeof(IAP).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Thirty frames let the scene's start-up code run before the test looks.
        return Capture(() => { Engine.LoadScene(scene); Program.Frames(30); });
    }

    public static string Run(params string[] commands)
    {
        // Console.Out is read inside the capture, so every command writes into the capturing
        // writer.
        return Capture(() => { foreach (var command in commands) Program.Run(command, Console.Out); });
    }

    static string Capture(Action action)
    {
        // The earlier writer is restored in finally, so a command that throws still hands the
        // console back.
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }

    /// <summary>
    /// Unity's FindObjectOfType returns null when no object of that type exists.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
