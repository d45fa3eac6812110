// The track scenes City1, City2 and City3, built by one builder: the player's car, the camera that follows it, the dashboard and the ground.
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

        var car = Object.Instantiate(Cars.Prefabs()[PlayerPrefs.GetInt("Car")], Vector3.zero, Quaternion.identity);
        car.tag = "Player";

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
    }
}
