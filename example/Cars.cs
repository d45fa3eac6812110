// The car prefabs, as the Unity prefab files would hold them: every part that Car looks up, art and sound as named blank placeholders.
using UnityEngine;

public static class Cars
{
    /// <summary>
    /// Three engine names. Car copies this array into each car and builds three-entry engine arrays
    /// beside it (powers, prices, curves and sounds), so entry i of each goes with Engines[i]. The
    /// menu also names its engine icons after these strings.
    /// </summary>
    public static readonly string[] Engines = { "I4 Stock", "SR20DET", "2JZ-GTE" };

    // Built with each scene, kept out of it as assets.
    public static GameObject[] Prefabs()
    {
        // One rim set is shared by all three cars. Its Rim_Asset.meshes gets the renderers of the
        // four rims and leaves out the hub.
        var rims = Scenes.Obj("RimAsset", null);
        var rim_asset = rims.AddComponent<Rim_Asset>();
        rim_asset.meshes = new MeshRenderer[4];
        // The loop runs five times. Passes 0 to 3 make Rim0 to Rim3 and pass 4 makes Hub. Only
        // Rim2 gets two materials, Tyre first and then RimPaint. Only Rim0 and Hub start active.
        for (int i = 0; i < 5; i++)
        {
            var rim = Scenes.Obj(i < 4 ? "Rim" + i : "Hub", rims.transform);
            var paint = rim.AddComponent<MeshRenderer>();
            paint.sharedMaterials = i == 2 ? new[] { new Material("Tyre"), new Material("RimPaint") } : new[] { new Material("RimPaint") };
            // meshes has four slots, so the guard keeps the hub (i == 4) out of it; writing index
            // 4 would throw.
            if (i < 4) rim_asset.meshes[i] = paint;
            rim.SetActive(i == 0 || i == 4);
        }

        var smoke = Scenes.Obj("Smoke", null);
        smoke.AddComponent<ParticleSystem>();

        var crash_fx = Scenes.Obj("CrashFX", null);
        crash_fx.AddComponent<AudioSource>();
        crash_fx.AddComponent<CrashFX>().sounds = new[] { new AudioClip("Crash1"), new AudioClip("Crash2"), new AudioClip("Crash3") };

        var player_info = Scenes.Obj("PlayerInfo", null);
        Scenes.Obj("name", player_info.transform).AddComponent<TextMesh>();

        // All four shared objects go through Engine.Asset before any car is built. Each car then
        // keeps references to these same four objects rather than making its own.
        foreach (var asset in new[] { rims, smoke, crash_fx, player_info }) Engine.Asset(asset);

        // The three cars in a fixed order. Track takes Prefabs()[PlayerPrefs.GetInt("Car")] as the
        // player's car and index 0 as its ghost. Hachi costs nothing and has no turbo. Silvia
        // costs 12000 and 40 gold and is the only car with Visual_Damage. Supreme costs 30000 and
        // 120 gold.
        return new[]
        {
            Car("Hachi", 0, 0, new[] { 130, 210, 320 }, false, false, rims, smoke, crash_fx, player_info),
            Car("Silvia", 12000, 40, new[] { 200, 280, 420 }, true, true, rims, smoke, crash_fx, player_info),
            Car("Supreme", 30000, 120, new[] { 280, 380, 560 }, true, false, rims, smoke, crash_fx, player_info),
        };
    }

    static GameObject Car(string name, int price, int gold, int[] powers, bool turbo, bool damage,
        GameObject rims, GameObject smoke, GameObject crash_fx, GameObject player_info)
    {
        var root = Scenes.Obj(name, null);
        root.AddComponent<Rigidbody>().mass = 1200f;
        var box = root.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.7f, 0);
        box.size = new Vector3(1.8f, 1.3f, 4.3f);
        root.AddComponent<PhotonView>();
        var car = root.AddComponent<Car>();
        var t = root.transform;

        // Each tuple is (name, x, z): front wheels at z 1.3, rear wheels at z -1.25, both 0.78
        // either side of centre. Each wheel gets a WheelCollider of radius 0.33 and a visual chain
        // Wheel/WHEEL with three named children.
        foreach (var w in new[] { ("FL", -0.78f, 1.3f), ("FR", 0.78f, 1.3f), ("RL", -0.78f, -1.25f), ("RR", 0.78f, -1.25f) })
        {
            var wheel = Scenes.Obj(w.Item1, t, new Vector3(w.Item2, 0.35f, w.Item3));
            Scenes.Obj("Collider", wheel.transform).AddComponent<WheelCollider>().radius = 0.33f;
            var visual = Scenes.Obj("WHEEL", Scenes.Obj("Wheel", wheel.transform).transform).transform;
            Scenes.Obj("g_Brake_Disk_LF", visual);
            Scenes.Obj("Rims", visual);
            Scenes.Obj("front1", visual);
        }

        Scenes.Obj("CAM", t, new Vector3(0, 1f, 0)).tag = "CAM";
        Scenes.Obj("FPS", t, new Vector3(-0.35f, 1.1f, -0.1f));
        Scenes.Obj("neon", t).SetActive(false);
        var model = Scenes.Obj("Model", t);
        // The body material is named after the car, for example "HachiPaint", so each car has its
        // own paint.
        car.BodyColorMaterial = new Material(name + "Paint");
        car.NeonColorMaterial = new Material("Neon");
        var body = Scenes.Obj("Body", model.transform);
        car.body_mesh = body.AddComponent<MeshFilter>();
        car.body_mesh.sharedMesh = new Mesh { name = name + "Body" };
        // Eight vertices at the corners of a box: x ±0.9, y 0.2 to 1.2, z ±2.1. Only the vertices
        // are set on the mesh.
        car.body_mesh.sharedMesh.vertices = new[]
        {
            new Vector3(-0.9f, 0.2f, 2.1f), new Vector3(0.9f, 0.2f, 2.1f), new Vector3(-0.9f, 1.2f, 2.1f), new Vector3(0.9f, 1.2f, 2.1f),
            new Vector3(-0.9f, 0.2f, -2.1f), new Vector3(0.9f, 0.2f, -2.1f), new Vector3(-0.9f, 1.2f, -2.1f), new Vector3(0.9f, 1.2f, -2.1f),
        };
        var paint = body.AddComponent<MeshRenderer>();
        paint.sharedMaterial = car.BodyColorMaterial;
        // body_paints holds just the one body renderer, and that renderer uses BodyColorMaterial.
        car.body_paints = new[] { paint };
        Scenes.Obj("shadow", t);
        Scenes.Obj("Roof", t, new Vector3(0, 1.3f, 0)).AddComponent<BoxCollider>();
        Scenes.Obj("Headlights", t);
        // Each part group starts with its first variant shown. The Misc group is made the same way
        // as the others but is not stored on the car.
        Parts("Misc", t, 2);
        car.FrontBumpers = Parts("FrontBumpers", t, 3);
        car.RearBumpers = Parts("RearBumpers", t, 3);
        car.SideSkirts = Parts("SideSkirts", t, 2);
        car.Wings = Parts("Wings", t, 3);
        car.Exhaust = Parts("Exhaust", t, 2);
        car.Engine = Scenes.Obj("Engine", t, new Vector3(0, 0.6f, 1.5f)).transform;

        car.Brakes = Scenes.Obj("BrakeLights", t);
        car.Brakes.SetActive(false);
        var backfire = Scenes.Obj("Backfire", t, new Vector3(0.5f, 0.3f, -2.2f));
        car.Backfire = backfire.AddComponent<ParticleSystem>();
        Scenes.Obj("Flash", backfire.transform).AddComponent<ParticleSystem>();

        var interior = Scenes.Obj("Interior", t).transform;
        car.InteriorWheel = Scenes.Obj("SteeringWheel", interior).transform;
        car.RPM_dash = Scenes.Obj("RPM_needle", interior).transform;
        car.Speed_dash = Scenes.Obj("Speed_needle", interior).transform;
        var driver = Scenes.Obj("Driver", interior);
        car.driver = driver.transform;
        car.driver_hands = driver.AddComponent<Animator>();

        var sounds = Scenes.Obj("Sounds", t).transform;
        // Clip names join the car name and the engine, for example "SilviaSR20", in the same order
        // as Engines. RevEngineSound is first given a new clip with the same name and is then
        // handed the EngineSounds[0] object itself.
        car.EngineSounds = new[] { new AudioClip(name + "I4"), new AudioClip(name + "SR20"), new AudioClip(name + "2JZ") };
        car.RevEngineSound = Scenes.Sound("EngineSound", sounds, car.EngineSounds[0].name);
        car.RevEngineSound.clip = car.EngineSounds[0];
        car.TurboSound = Scenes.Sound("TurboSound", sounds, "Turbo");
        car.FullBoostSound = Scenes.Sound("FullBoostSound", sounds, "FullBoost");
        car.BOVSound = Scenes.Sound("BOVSound", sounds, "BOV");
        car.FullBoostBOVSound = Scenes.Sound("FullBoostBOVSound", sounds, "FullBoostBOV");
        car.BackfireSound = Scenes.Sound("BackfireSound", sounds, "Backfire");
        car.RumbleSound = Scenes.Sound("RumbleSound", sounds, "Rumble");

        car.rim_asset = rims;
        car.smoke = smoke;
        car.crash_fx = crash_fx;
        car.player_info = player_info;
        car.Visual_Damage = damage;
        car.Price = price;
        car.Price_Gold = gold;
        car.Turbo = turbo;
        // A turbo car starts with 1.5 in turbo_bar and any other car with 0.
        car.turbo_bar = turbo ? 1.5f : 0f;
        car.DriveTrain = 1f;
        car.AutoGearBox = true;
        // Six forward ratios, falling from 3.2 to 0.8.
        car.gears = new[] { 3.2f, 2.1f, 1.5f, 1.15f, 0.95f, 0.8f };
        car.liveries = new[] { new Texture2D("Livery1"), new Texture2D("Livery2") };
        car.Engines = Engines;
        car.EnginePowers = powers;
        car.EnginePrices = new[] { 0, 6000, 18000 };
        // The curves differ only in peak: 0.9, 1.0 and 1.1 for the three engines.
        car.EngineCurves = new[] { Curve(0.9f), Curve(1f), Curve(1.1f) };
        // Every car starts on engine 0. For example, Silvia gets "I4 Stock", HP = Curve(0.9f) and
        // SHP 200.
        car.CurrentEngine = Engines[0];
        car.HP = car.EngineCurves[0];
        car.SHP = powers[0];
        return Engine.Asset(root);
    }

    /// <summary>
    /// For example, Parts("Wings", t, 3) makes Wings with children Wings0, Wings1 and Wings2, and
    /// only Wings0 is active. A count of 0 leaves an empty group.
    /// </summary>
    static Transform Parts(string name, Transform car, int count)
    {
        var parts = Scenes.Obj(name, car).transform;
        for (int i = 0; i < count; i++) Scenes.Obj(name + i, parts).SetActive(i == 0);
        return parts;
    }

    /// <summary>
    /// Keys at x 0, 0.5, 0.85 and 1.1. The middle two scale with peak; with peak 1.1 they are 0.99
    /// and 1.1. The ends stay at 0.3 and 0.7 whatever the peak.
    /// </summary>
    static AnimationCurve Curve(float peak)
    {
        return new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(0.5f, 0.9f * peak), new Keyframe(0.85f, peak), new Keyframe(1.1f, 0.7f));
    }
}
