// The track scenes City1, City2 and City3, built by one builder: the player's car, the camera that follows it, the dashboard, the drift score, cash pickups,
// a metal container, free cameras, a recorded drift with the ghost car that drives it, and the ground.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class Scenes
{
    public static readonly string[] Tracks = { "City1", "City2", "City3" };

    // A track: the car that the garage saved (PlayerPrefs "Car") at the start, tagged Player, on a large flat ground.
    static void Track()
    {
        var ground = Obj("Ground", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>();
        ground.size = new Vector3(2000, 1, 2000);

        var prefab = Cars.Prefabs()[PlayerPrefs.GetInt("Car")];
        var car = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        car.tag = "Player";
        car.GetComponent<PhotonView>().viewID = 1;
        if (PhotonNetwork.connected)
        {
            // The other player's copy of your car, as the room shows it to them.
            var copy = Object.Instantiate(prefab, new Vector3(4, 0, 0), Quaternion.identity);
            copy.name = "OtherPlayer";
            copy.GetComponent<Car>().random_car = true;
            copy.GetComponent<PhotonView>().viewID = 1;
            copy.GetComponent<PhotonView>().isMine = false;
        }

        var cam = MainCamera(new Vector3(0, 2.4f, -6.4f));
        var manager = cam.AddComponent<CamManager>();
        manager.cam_script = cam.AddComponent<CAM>();
        cam.GetComponent<Camera>().fieldOfView = manager.FieldOfViewTarget;
        var graphics = cam.AddComponent<GraphicSettings>();
        graphics.antialiasing = cam.AddComponent<Antialiasing>();
        graphics.tone = cam.AddComponent<Tonemapping>();
        graphics.overlay = cam.AddComponent<ScreenOverlay>();

        var canvas = Ui("Dash", null);
        canvas.AddComponent<Canvas>();
        var dash = canvas.AddComponent<Dash>();
        var d = canvas.transform;
        dash.Started = true;
        dash.speed = Label("Speed", d, "0");
        dash.power = Label("Power", d);
        dash.gear = Label("Gear", d, "N");
        dash.power_band = (RectTransform)Picture("PowerBand", d).transform;
        dash.rpm_arrow = (RectTransform)Picture("RpmArrow", d).transform;
        dash.boost_bar = (RectTransform)Picture("BoostBar", d).transform;
        dash.totaltime_text = Label("TotalTime", d);

        var scoreCanvas = Ui("DriftScore", null);
        scoreCanvas.AddComponent<Canvas>();
        var score = scoreCanvas.AddComponent<DriftScore>();
        var s = scoreCanvas.transform;
        score.scoring = Ui("Scoring", s).AddComponent<CanvasGroup>();
        score.scoring.alpha = 0f;
        var scoring = score.scoring.transform;
        score.now_score_text = Label("NowScore", scoring, "0");
        score.combo_text = Label("Combo", scoring, "x1");
        score.circle0 = (RectTransform)Picture("Circle0", scoring).transform;
        score.circle1 = (RectTransform)Picture("Circle1", scoring).transform;
        score.car_angle = (RectTransform)Picture("CarAngle", scoring).transform;
        score.angle_text = Label("Angle", scoring);
        score.bonus_text = Label("Bonus", s);
        score.cash_text = Label("CashEarned", s);
        score.Achievement = Ui("Achievements", s).AddComponent<achievements>();
        score.Achievement.panel = Group("AchievementPanel", score.Achievement.transform);
        score.Achievement.achievement_text = Label("Achievement", score.Achievement.panel.transform);

        // Cash pickups: some of the points down the street get one; the container at its end is metal to crash into.
        var cash = Obj("CashItem", null);
        var item = cash.AddComponent<CashItem>();
        cash.AddComponent<MeshRenderer>().sharedMaterial = new Material("Cash");
        var trigger = cash.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1.5f, 1.5f, 1.5f);
        item.info = Obj("Info", cash.transform, new Vector3(0, 1, 0)).AddComponent<TextMesh>();
        Engine.Asset(cash);
        var items = Obj("CityItems", null).AddComponent<CityItems>();
        items.items = new[] { cash };
        for (int i = 0; i < 16; i++) Obj("Point" + i, items.transform, new Vector3(0, 1, 100 + i * 5));
        Sound("notification_fx", null, "Notification");
        var container = Obj("Container", null, new Vector3(0, 1.3f, 200));
        container.tag = "Metallic";
        container.AddComponent<BoxCollider>().size = new Vector3(12, 2.6f, 2.4f);

        var fly = Obj("FlyCam", null, new Vector3(0, 10, -20));
        fly.AddComponent<Camera>();
        fly.AddComponent<FlyCam>();
        var move = Obj("Camera_Move", null, new Vector3(10, 5, -10));
        move.AddComponent<Camera>();
        move.AddComponent<Camera_Move>();

        // The recorded drift: a circle to the left, the nose 25 degrees in, that the ghost car drives round.
        var line = Obj("Recorded_Drift", null).AddComponent<Recorded_Drift>();
        int points = 120;
        line.position_history = new Vector3[points];
        line.rotation_history = new Quaternion[points];
        line.throttle_history = new float[points];
        line.steering_history = new float[points];
        for (int i = 0; i < points; i++)
        {
            float a = 2f * Mathf.PI * i / points;
            line.position_history[i] = new Vector3(-60, 0, 80) + new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * 30f;
            line.rotation_history[i] = Quaternion.Euler(0, -a * Mathf.Rad2Deg - 25f, 0);
            line.throttle_history[i] = 0.3f + 0.1f * Mathf.Sin(a);
            line.steering_history[i] = -0.15f + 0.15f * Mathf.Cos(a);
        }
        var ghost = Object.Instantiate(Cars.Prefabs()[0], line.position_history[0], line.rotation_history[0]);
        ghost.name = "Ghost";
        var ai = ghost.GetComponent<Car>();
        ai.AI = true;
        ai.random_car = true;
        ai.Driveble = false; // no player's hands on it: it leaves the drift score to the player's car
    }
}
