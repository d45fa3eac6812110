// The game's scenes, built in code as the Unity scene files would hold them: names of objects and fields as the scripts use them.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each name in Tracks maps to the same Track builder.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("menu", Menu);
        foreach (var track in Tracks) Engine.RegisterScene(track, Track);
        Engine.RegisterScene("garage", Garage);
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, and the position is then set locally. So
    /// position is relative to the parent, or the world origin when the parent is null. It defaults
    /// to zero.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Giving the object a RectTransform up front is what lets callers cast its transform to
    /// RectTransform.
    /// </summary>
    public static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Picture(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// Each sound gets a new clip made by name. Nothing here starts it playing.
    /// </summary>
    public static AudioSource Sound(string name, Transform parent, string clip)
    {
        var source = Obj(name, parent).AddComponent<AudioSource>();
        source.clip = new AudioClip(clip);
        return source;
    }

    /// <summary>
    /// minValue and maxValue are set before the listener is added, and value is never set here.
    /// </summary>
    public static Slider Slide(string name, Transform parent, float min, float max, UnityEngine.Events.UnityAction<float> listener)
    {
        var slider = Ui(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.onValueChanged.AddListener(listener);
        return slider;
    }

    /// <summary>
    /// A group starts hidden twice over, at alpha 0 and inactive, so showing it needs both undone.
    /// </summary>
    static CanvasGroup Group(string name, Transform parent)
    {
        var group = Ui(name, parent).AddComponent<CanvasGroup>();
        group.alpha = 0f;
        group.gameObject.SetActive(false);
        return group;
    }

    /// <summary>
    /// Panels start inactive.
    /// </summary>
    static GameObject Panel(string name, Transform parent)
    {
        var panel = Ui(name, parent);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Rotation is set locally, so a target under a parent turns with that parent.
    /// </summary>
    static Transform Target(string name, Transform parent, Vector3 position, Vector3 euler)
    {
        var target = Obj(name, parent, position).transform;
        target.localEulerAngles = euler;
        return target;
    }

    static GameObject MenuCanvas()
    {
        var canvas = Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        return canvas;
    }

    static GameObject MainCamera(Vector3 position)
    {
        var cam = Obj("Main Camera", null, position);
        // The tag "MainCamera" is the tag Unity's Camera.main looks for.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        return cam;
    }

    // The garage menu: MenuNew on its Canvas, with the camera, the car prefabs, the music prefab and the store.
    static void Menu()
    {
        // The car prefabs and the music object are built before the UI.
        var cars = Cars.Prefabs();
        var music = Obj("Music", null);
        music.tag = "Music";
        music.AddComponent<AudioSource>().loop = true;
        music.AddComponent<random_song>().songs = new[] { new AudioClip("Song1"), new AudioClip("Song2"), new AudioClip("Song3"), new AudioClip("Song4") };
        Engine.Asset(music);

        // The Main camera target is a child of this pivot, 7 units behind it, so it moves when the
        // pivot turns. The other targets sit under CamTargets, away from the pivot.
        var pivot = Target("CameraPivot", null, new Vector3(0, 0.8f, 0), new Vector3(10, 210, 0));
        var camTargets = Obj("CamTargets", null).transform;
        MainCamera(new Vector3(0, 2, -7));

        var canvas = MenuCanvas();
        var menu = canvas.AddComponent<MenuNew>();
        var c = canvas.transform;

        menu.cars = cars;
        menu.music = music;
        menu.Spawn = Obj("Spawn", null).transform;
        menu.CAM = pivot;
        // Ten camera targets, from Main through Vinyls.
        menu.CamTargets = new[]
        {
            Target("Main", pivot, new Vector3(0, 0, -7), Vector3.zero),
            Target("Car", camTargets, new Vector3(-4, 1.6f, -4.5f), new Vector3(12, 40, 0)),
            Target("Paint", camTargets, new Vector3(4.5f, 1.4f, 3.5f), new Vector3(10, 230, 0)),
            Target("Wheel", camTargets, new Vector3(-2.8f, 0.6f, 1.3f), new Vector3(5, 90, 0)),
            Target("FrontBumper", camTargets, new Vector3(0, 0.8f, 5.5f), new Vector3(5, 180, 0)),
            Target("RearBumper", camTargets, new Vector3(0, 0.8f, -5.5f), new Vector3(5, 0, 0)),
            Target("SideSkirts", camTargets, new Vector3(-4.5f, 0.6f, 0), new Vector3(5, 90, 0)),
            Target("Wing", camTargets, new Vector3(0, 2.4f, -5), new Vector3(20, 0, 0)),
            Target("Exhaust", camTargets, new Vector3(1.5f, 0.5f, -4.5f), new Vector3(5, 340, 0)),
            Target("Vinyls", camTargets, new Vector3(-4, 1.8f, 3.5f), new Vector3(15, 130, 0)),
        };
        // Ten cash prices and ten gold prices, one per CamTargets entry in order. The first three
        // cost nothing; for example, Wheel (index 3) costs 800 cash or 5 gold.
        menu.part_prices = new[] { 0, 0, 0, 800, 600, 600, 500, 700, 400, 1000 };
        menu.part_prices_gold = new[] { 0, 0, 0, 5, 4, 4, 3, 6, 3, 8 };

        // Six points on the car, each with its caption. Entry i gives targets[i], a world object
        // at that point, and screen_points[i], a UI label under the Selection group.
        var labels = new[] { ("WHEELS", new Vector3(-0.8f, 0.35f, 1.3f)), ("FRONT", new Vector3(0, 0.5f, 2.2f)), ("REAR", new Vector3(0, 0.5f, -2.2f)),
            ("SKIRTS", new Vector3(-0.9f, 0.3f, 0)), ("WING", new Vector3(0, 1.2f, -2)), ("EXHAUST", new Vector3(0.5f, 0.3f, -2.2f)) };
        menu.targets = new Transform[labels.Length];
        menu.screen_points = new RectTransform[labels.Length];

        menu.car_name = Label("CarName", c);
        menu.cash_text = Label("Cash", c);
        menu.gold_text = Label("Gold", c);

        // The main menu starts with MainMenuMode on, even though Group leaves its objects hidden.
        menu.MainMenuGroup = Group("MainMenu", c);
        menu.MainMenuMode = true;
        var main = menu.MainMenuGroup.transform;
        // Captions lose their spaces in the object names, so "GOLD STORE" becomes ButtonGOLDSTORE.
        foreach (var button in new[] { "GARAGE", "TRACKS", "SETTINGS", "CONSOLE", "GOLD STORE", "EXIT" }) Label("Button" + button.Replace(" ", ""), main, button);
        menu.selectionbutton = (RectTransform)Picture("SelectionButton", main).transform;
        menu.Selection_Glow = Picture("Selection_Glow", main);
        menu.finger = (RectTransform)Picture("Finger", main).transform;
        menu.finger.gameObject.SetActive(false);

        menu.SelectionModeGroup = Group("Selection", c);
        menu.Race_Glow = Picture("Race_Glow", menu.SelectionModeGroup.transform);
        for (int i = 0; i < labels.Length; i++)
        {
            menu.targets[i] = Obj(labels[i].Item1, null, labels[i].Item2).transform;
            menu.screen_points[i] = (RectTransform)Ui("Label" + i, menu.SelectionModeGroup.transform).transform;
            Label("LabelText" + i, menu.screen_points[i]);
        }

        menu.TuningGroup = Group("Tuning", c);
        menu.price_text = Label("Price", menu.TuningGroup.transform);
        menu.price_gold_text = Label("PriceGold", Panel("GoldPrice", menu.TuningGroup.transform).transform);
        menu.paint_menu = Panel("PaintMenu", menu.TuningGroup.transform);
        var recent = Ui("RecentColors", menu.paint_menu.transform).transform;
        for (int i = 0; i < 3; i++) Picture("Recent" + i, recent);

        menu.SettingsGroup = Group("Settings", c);
        // Volume and music run from 0 to 1, and sensitivity from 0 to 2.
        menu.volume_slider = Slide("Volume", menu.SettingsGroup.transform, 0, 1, menu.SetVolume);
        menu.music_slider = Slide("MusicVolume", menu.SettingsGroup.transform, 0, 1, menu.SetMusicVolume);
        menu.sens_slider = Slide("Sensitivity", menu.SettingsGroup.transform, 0, 2, menu.SetSensitivity);

        menu.TracksMenu = Panel("Tracks", c);
        // One icon per track, named like Tracks. Only City3 has a price, 15000.
        menu.tracks_icon = new[] { new Sprite("City1"), new Sprite("City2"), new Sprite("City3") };
        menu.tracks_price = new[] { 0, 0, 15000 };
        menu.current_track_icon = Picture("TrackIcon", menu.TracksMenu.transform);
        menu.track_price = Label("TrackPrice", menu.TracksMenu.transform);
        menu.go_track_text = Label("GoTrack", menu.TracksMenu.transform);

        menu.EngineMenu = Panel("Engines", c);
        // The icons are named from Cars.Engines, in the same order as each car's engine arrays.
        menu.engines_icon = new[] { new Sprite(Cars.Engines[0]), new Sprite(Cars.Engines[1]), new Sprite(Cars.Engines[2]) };
        menu.engine_icon = Picture("EngineIcon", menu.EngineMenu.transform);
        menu.engine_name_text = Label("EngineName", menu.EngineMenu.transform);
        menu.engine_power = Label("EnginePower", menu.EngineMenu.transform);
        menu.engine_price = Label("EnginePrice", menu.EngineMenu.transform);

        menu.SuspensionMenu = Panel("Suspension", c);
        // Camber runs from 0 to 10, drop from -0.15 to 0.1, and radius from 0 to 0.15.
        menu.camber_slider = Slide("Camber", menu.SuspensionMenu.transform, 0, 10, menu.SetCamber);
        menu.drop_slider = Slide("Drop", menu.SuspensionMenu.transform, -0.15f, 0.1f, menu.SetDrop);
        menu.radius_slider = Slide("Radius", menu.SuspensionMenu.transform, 0, 0.15f, menu.SetRadius);

        menu.Console = Panel("Console", c);
        Label("ConsoleHint", menu.Console.transform, "ENTER CODE");
        menu.cash_code = "DRIFTCASH";

        menu.IAP_Gold_Menu = Panel("GoldStore", c);
        foreach (var pack in new[] { "50", "100", "500" }) Label("Gold" + pack, menu.IAP_Gold_Menu.transform, pack + " GLD");

        menu.DayBonusMenu = Panel("DayBonus", c);
        menu.highligted_color = new Color(1f, 0.8f, 0f);
        menu.disabled_color = new Color(0.4f, 0.4f, 0.4f);
        // The four days are numbered from 1 (Day1 to Day4). Each has a child named "button" with
        // an Image, a Button and a label DayNState.
        for (int i = 0; i < 4; i++)
        {
            var day = Ui("Day" + (i + 1), menu.DayBonusMenu.transform).transform;
            var button = Ui("button", day);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Label("Day" + (i + 1) + "State", button.transform);
        }

        menu.Tint = Picture("Tint", c);
        var clicks = Obj("Clicks", c).transform;
        menu.Click_Simple = Sound("Click_Simple", clicks, "Click");
        menu.Click_Buy = Sound("Click_Buy", clicks, "Buy");
        menu.Click_Error = Sound("Click_Error", clicks, "Error");

        // The IAP object is given the menu as its MenuManager.
        Obj("IAP", null).AddComponent<IAP>().MenuManager = menu;
    }
}
