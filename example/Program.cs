// Unity's part: loads a scene, then reads the player's commands, one a line, runs the frames and prints what the UI shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Loads the scene named by the first argument, or "menu" when there is none, and runs 30
    /// frames before any input is read. The loop ends at end of input or once Engine.Quitting is
    /// set.
    /// </summary>
    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadScene(args.Length > 0 ? args[0] : "menu");
        Frames(30);
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
            Run(line.Trim(), Console.Out);
    }

    public static void Frames(int n)
    {
        // Stops early if a frame sets Engine.Quitting.
        for (int i = 0; i < n && !Engine.Quitting; i++) Engine.Frame();
    }

    // One command, as a player's hand does it in Unity.
    public static void Run(string line, TextWriter output)
    {
        // Empty entries are dropped, so repeated spaces don't shift the word positions the
        // commands read.
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            // "wait n" runs n frames; without n, Count gives 1.
            case "wait": Frames(Count(words, 1)); return;
            case "online": PhotonNetwork.JoinRoom(); return;
            case "key":
                // The keys are comma-separated KeyCode names, for example "key W,Space 10". A name
                // that is not a KeyCode makes Enum.Parse throw. The keys are held for the frames
                // and then released with an empty set.
                Input.Hold(words[1].Split(',').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)));
                Frames(Count(words, 2));
                Input.Hold(new KeyCode[0]);
                return;
            case "drag":
                // "drag x y n" holds the drag at (x, y) for n frames and then lets go at zero.
                Input.Drag(true, new Vector2(Number(words[1]), Number(words[2])));
                Frames(Count(words, 3));
                Input.Drag(false, Vector2.zero);
                return;
            case "scroll":
                Input.Scroll(Number(words[1]));
                Frames(Count(words, 2));
                Input.Scroll(0f);
                return;
            case "slide":
                var slider = Named(words[1]);
                if (slider == null || slider.GetComponent<Slider>() == null) output.WriteLine("no slider " + words[1]);
                else { slider.GetComponent<Slider>().value = Number(words[2]); Frames(1); }
                return;
            case "show":
                // The rest of the words are joined, so names with spaces such as "Main Camera" can
                // be shown. With no name, every active Text and TextMesh is listed.
                if (words.Length > 1) Show(string.Join(" ", words.Skip(1)), output);
                else foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
                    {
                        if (go.GetComponent<Text>() != null) output.WriteLine(go.name + ": " + go.GetComponent<Text>().text);
                        if (go.GetComponent<TextMesh>() != null) output.WriteLine(go.name + ": " + go.GetComponent<TextMesh>().text);
                    }
                return;
        }
        // Any other first word is taken as Type.Method.
        Click(words, output);
    }

    /// <summary>
    /// Reads the optional count at position i, defaulting to 1. int.Parse throws on a word that is
    /// not a number.
    /// </summary>
    static int Count(string[] words, int i) { return words.Length > i ? int.Parse(words[i]) : 1; }
    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Returns the first scene object whose name matches exactly, or null when none does.
    /// </summary>
    static GameObject Named(string name) { return Engine.SceneObjects().FirstOrDefault(g => g.name == name); }

    // A button, toggle or input field: the public method of the first active component of that type.
    static void Click(string[] words, TextWriter output)
    {
        // For example, "MenuNew.SetCamber 5" takes the type MenuNew from any loaded assembly and
        // picks SetCamber with one parameter. A first word with no dot is an unknown command.
        var dot = words[0].LastIndexOf('.');
        var type = dot < 0 ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(words[0].Substring(0, dot))).FirstOrDefault(t => t != null);
        if (type == null) { output.WriteLine("unknown command: " + words[0]); return; }
        var target = UnityEngine.Object.FindObjectOfType(type);
        // The method is chosen by name and parameter count: one parameter when more words follow,
        // none otherwise.
        var method = type.GetMethods().FirstOrDefault(m => m.Name == words[0].Substring(dot + 1) && m.GetParameters().Length == (words.Length > 1 ? 1 : 0));
        if (target == null || method == null) { output.WriteLine("nothing to click: " + words[0]); return; }
        // All following words become a single argument, converted to the parameter's type with the
        // invariant culture.
        var args = words.Length > 1 ? new[] { Convert.ChangeType(string.Join(" ", words.Skip(1)), method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
        // An exception thrown inside the method is logged rather than stopping the command loop,
        // and one frame still runs.
        try { method.Invoke(target, args); }
        catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
        Frames(1);
    }

    /// <summary>
    /// Prints world position, euler angles and whether the object is active. Then, for each
    /// component, it prints whatever that component type has to report.
    /// </summary>
    static void Show(string name, TextWriter output)
    {
        var go = Named(name);
        if (go == null) { output.WriteLine("no object " + name); return; }
        var t = go.transform;
        output.WriteLine(name + ": position " + t.position + " euler " + t.eulerAngles + (go.activeInHierarchy ? " active" : " inactive"));
        foreach (var c in go.GetComponents<Component>())
        {
            if (c is Behaviour b && !b.enabled) output.WriteLine("  " + c.GetType().Name + " off");
            if (c is AudioSource a) output.WriteLine("  AudioSource " + (a.clip == null ? "no clip" : a.clip.name) + (a.isPlaying ? " playing" : " stopped") + " volume " + a.volume.ToString("F2", CultureInfo.InvariantCulture));
            if (c is Camera cam) output.WriteLine("  Camera fieldOfView " + cam.fieldOfView + " farClipPlane " + cam.farClipPlane);
            if (c is Slider s) output.WriteLine("  Slider value " + s.value.ToString("0.###", CultureInfo.InvariantCulture));
            if (c is Rigidbody r) output.WriteLine("  Rigidbody velocity " + r.velocity + (r.isKinematic ? " kinematic" : ""));
            if (c is Car car) output.WriteLine("  Car Speed " + car.Speed.ToString("F0") + " gear " + car.gear + " rpm " + car.rpm.ToString("F0") + " drift angle " + car.drift_angle.ToString("F0") + (car.AutoGearBox ? " auto" : " manual") + (car.Recording ? " recording" : ""));
        }
    }
}
