/*
 * Simulates a drivable car on four Unity WheelColliders and also serves as an AI ghost that
 * replays a recorded run, or as a remote copy of a networked car. Awake replaces each wheel's rims
 * with instances of rim_asset and, on a car name's first run, seeds customization defaults into
 * PlayerPrefs keyed by gameObject.name. Start, a coroutine, settles ownership through Photon and
 * then applies the saved parts (or random ones for AI). For the owning instance, FixedUpdate
 * treats RevEngineSound.pitch as the engine's rev state and turns it into wheel power (WHP),
 * brakes, steering, friction and camera motion. It also sends the pose to other clients every
 * step; non-owning copies only ease toward that received pose.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Car : MonoBehaviour
{

    /// <summary>
    /// Chooses SetFrictionRace instead of SetFriction for all four wheels in FixedUpdate.
    /// </summary>
    public bool RaceMode = false;
    /// <summary>
    /// Steering sensitivity used in the forward-gear steering formula; loaded from the
    /// "Sensitivity" preference in Start for non-AI cars.
    /// </summary>
    public float sens = 1;

    public float mesh_scale = 1f;

    public Material BodyColorMaterial;
    public Material NeonColorMaterial;

    public GameObject rim_asset;
    public bool Visual_Damage = false;
    public MeshFilter body_mesh;
    public Vector3 mesh_offset;


    /// <summary>
    /// Length of the player's recording buffers; an AI car replaces it with the length of the
    /// captured history so playback wraps at the right index.
    /// </summary>
    int max_frames = 5000;

    /// <summary>
    /// Divided by 7000 to give the redline pitch, e.g. 7000 gives 1.0 and 8400 gives 1.2;
    /// auto-upshift uses MaxRPM / 7200 instead.
    /// </summary>
    public int MaxRPM = 7000;

    /// <summary>
    /// Seconds ShiftUp and ShiftDown hold the clutch open before the gear changes.
    /// </summary>
    public float ShiftTime = 0.05f;
    /// <summary>
    /// Steering limit in degrees; every steering branch clamps to plus or minus this value.
    /// </summary>
    public int SteerLock = 40;

    /// <summary>
    /// When false, a non-AI car ignores input and holds the handbrake; it also turns off drift
    /// scoring.
    /// </summary>
    public bool Driveble = true;

    /// <summary>
    /// Scale factors for the speed and RPM dashboard needle angles.
    /// </summary>
    public float speed_factor = 1f, rpm_factor = 1f;

    /// <summary>
    /// Divides the 0.1 recording/playback interval, so 2 samples about twice as often; record and
    /// replay must use the same value for the ghost to keep pace.
    /// </summary>
    public float quality = 1f;


    #region // Multiplayer Variables //

    /// <summary>
    /// Last pose received through SendData; a remote copy lerps its position toward target_pos and
    /// snaps to target_rot.
    /// </summary>
    Vector3 target_pos, target_rot;

    public int year = 1985, country_index = 6;

    PhotonView netview;

    /// <summary>
    /// True offline or when the PhotonView is owned locally; picks the full simulation branch over
    /// the remote-follow branch.
    /// </summary>
    public bool isMine = false;
    /// <summary>
    /// Captured in Start from PhotonNetwork.connected; while true, the owner sends SendData every
    /// physics step.
    /// </summary>
    public bool isOnline = false;

    /// <summary>
    /// Prefab for the name placard that SendPlayerInfo parents to the car.
    /// </summary>
    public GameObject player_info;
    
    /// <summary>
    /// When true, Awake does not write the first-run PlayerPrefs defaults.
    /// </summary>
    public bool random_car = false;

    public int Price = 0;
    public ObscuredInt Price_Gold = 0;

    #endregion

    #region // FX Variables //

    /// <summary>
    /// smoke is cloned onto each wheel collider in Awake; crash_fx is spawned at contact points of
    /// metallic collisions.
    /// </summary>
    public GameObject smoke, crash_fx;

    /// <summary>
    /// Every friction stiffness is divided by 1 + Snow, so 0 has no effect and 1 halves the grip.
    /// </summary>
    public float Snow = 0f;

    /// <summary>
    /// Found in Awake if present; FixedUpdate sets its drifting flag from rear-wheel slip.
    /// </summary>
    DriftScore score_manager;

    #endregion

    #region // Car Parts Categories //

    public string[] parts_categories;
    public Color BodyColor, RimsColor;

    /// <summary>
    /// Power multiplier sampled at the current engine pitch inside every driving WHP formula;
    /// SetEngine replaces it.
    /// </summary>
    public AnimationCurve HP;
    /// <summary>
    /// SHP is the base power of the chosen engine; THP is the tuning power that SetPower sums from
    /// upgrade levels.
    /// </summary>
    public int SHP, THP;
    /// <summary>
    /// Signed drive power from FixedUpdate; it is multiplied by 12 and split between axles by
    /// DriveTrain to give motor torque.
    /// </summary>
    public float WHP;

    public Transform driver;

    #endregion

    #region // AI Variables //

    public NavMeshAgent navi;
    public Vector3 destination;

    /// <summary>
    /// When true, the car replays Recorded_Drift data instead of reading input, and automatic
    /// shifting is forced on.
    /// </summary>
    public bool AI;

    /// <summary>
    /// Per-sample buffers; a player fills its own while Recording, and an AI car takes the
    /// Recorded_Drift arrays by reference.
    /// </summary>
    public Vector3[] position_history;
    public Quaternion[] rotation_history;
    public float[] throttle_history;
    public float[] steering_history;

    /// <summary>
    /// Paces both recording and playback: it grows by 0.02 per physics step until it reaches 0.1 /
    /// quality, and then one sample is handled.
    /// </summary>
    float delay_timer;

    #endregion

    #region // Sound Variables //

    public AudioSource RevEngineSound, TurboSound, FullBoostSound,
        BOVSound, FullBoostBOVSound, BackfireSound, RumbleSound;

    /// <summary>
    /// Keeps the blow-off sound to one play per throttle lift; FixedUpdate clears it whenever
    /// throttle is above zero.
    /// </summary>
    bool BOV_played, BF_played;

    #endregion

    #region // Visual Variables //

    public GameObject Brakes;
    public ParticleSystem Backfire;
    public float NOS_Amount;
    /// <summary>
    /// Power added to SHP + THP in the WHP formulas while NOS_Active is true.
    /// </summary>
    public float NOS_Power;
    public bool NOS_Active;

    #endregion

    #region // Vehicle Variables //

    public float turbo_bar;

    /// <summary>
    /// Turbo enables the turbo sound model and is set by SetPower; Shifting is true during a shift
    /// coroutine's wait and pauses the normal pitch model and auto shifting.
    /// </summary>
    public bool Turbo, Shifting;

    /// <summary>
    /// Found by child path in Awake, so the prefab must contain FL, FR, RL and RR each with a
    /// "Collider" child.
    /// </summary>
    public WheelCollider FL, FR, RL, RR;

    private Transform FLWheel, FRWheel, RLWheel, RRWheel;

    /// <summary>
    /// Speed is rigidbody velocity magnitude times 2.4; rpm is the mean absolute RPM of the driven
    /// axle's two wheels.
    /// </summary>
    public float Speed, rpm;

    /// <summary>
    /// gears[gear - 1] is the ratio for forward gear number gear, gear 0 is neutral and reverse
    /// (-1) reuses gears[0]; Awake and SetGearBox index up to gears[5], so at least six entries are
    /// needed.
    /// </summary>
    [Range(0f, 6f)]
    public float[] gears;

    public int gear;
    /// <summary>
    /// 0 drives the front wheels, 1 the rear, and values between split torque; below 0.5, rpm is
    /// read from the front axle.
    /// </summary>
    public float DriveTrain;

    /// <summary>
    /// Throttle, brake and handbrake run from 0 to 1 and steering from -1 to 1; PC input only ever
    /// sets the pedals to exactly 0 or 1.
    /// </summary>
    public float ThrottleValue, BrakeValue, EBrakeValue, SteerValue;
    /// <summary>
    /// 1 means fully disengaged; power is scaled by 1 - ClutchValue, and FixedUpdate eases it back
    /// toward 0 every step.
    /// </summary>
    public float ClutchValue;

    /// <summary>
    /// Velocity in the car's own frame, with x sideways and z forward; it is read by drift_angle
    /// before this step's update, so that value lags one step.
    /// </summary>
    Vector3 localVel;

    /// <summary>
    /// Slip angle estimate: localVel.x / (1 + |localVel.z|) * 40, clamped to plus or minus 90; e.g.
    /// x 5 and z 9 give 20.
    /// </summary>
    public float drift_angle;

    public bool AutoGearBox;

    public Transform InteriorWheel;
    public Animator driver_hands;

    /// <summary>
    /// Smoothed interior steering-wheel angle and its per-step change, which drives the driver's
    /// hand animation.
    /// </summary>
    float delta_steer, temp_ang, ang, spd, dash_rpm;

    /// <summary>
    /// Chase camera child "CAM"; CamTargetPos stores its rest local position for the sway math.
    /// </summary>
    public Transform Cam;

    Vector3 CamTargetPos;

    public Transform RPM_dash, Speed_dash;

    /// <summary>
    /// LaunchControl caps the neutral free-rev pitch at 0.75; WaitMode holds neutral with the
    /// handbrake and stops auto shifting.
    /// </summary>
    public bool LaunchControl, WaitMode;

    #endregion
    #region // Customization Variables //
    /// <summary>
    /// rims_paints is built in Awake as four consecutive blocks of rim renderers, ordered FL, FR,
    /// RL, RR.
    /// </summary>
    public MeshRenderer[] body_paints, rims_paints;
    /// <summary>
    /// Ground hits of the two rear wheels, used only for drift scoring.
    /// </summary>
    WheelHit hitR, hitL;
    /// <summary>
    /// Last applied drop, rim and exhaust choices; OnPhotonPlayerConnected sends these values to
    /// players who join later.
    /// </summary>
    float current_drop;
    int current_rims;
    int current_exhaust;
    int current_misc;
    /// <summary>
    /// Original local x of the front and rear wheel pivots; SetCamber offsets from these, assuming
    /// the right wheels sit at the negated value.
    /// </summary>
    float front_offset, rear_offset;

    /// <summary>
    /// Each container holds variant children; the part setters show exactly one child by index.
    /// </summary>
    public Transform FrontBumpers, RearBumpers, SideSkirts, Wings, Exhaust, Engine;

    /// <summary>
    /// Indexed by decal id - 1, because id 0 means no livery.
    /// </summary>
    public Texture2D[] liveries;

    /// <summary>
    /// Engine name; Engines, EnginePowers, EnginePrices, EngineSounds and EngineCurves are parallel
    /// arrays sharing one index.
    /// </summary>
    public string CurrentEngine;
    public string[] Engines;
    public int[] EnginePowers, EnginePrices;
    public AudioClip[] EngineSounds;
    public AnimationCurve[] EngineCurves;

    /// <summary>
    /// Grip-loss pulse: it is set to 1 once when EBrakeValue returns to 0 and then falls by 0.04
    /// per step, so it fades over about 25 steps and briefly loosens both friction axes.
    /// </summary>
    float ebrake_kick;
    bool ebrake_kicked;

    void Awake()
    {
        // Cached for ownership checks and for every RPC this car sends.
        netview = GetComponent<PhotonView>();

        FL = transform.Find("FL/Collider").GetComponent<WheelCollider>();
        FR = transform.Find("FR/Collider").GetComponent<WheelCollider>();
        RL = transform.Find("RL/Collider").GetComponent<WheelCollider>();
        RR = transform.Find("RR/Collider").GetComponent<WheelCollider>();

        FLWheel = transform.Find("FL/Wheel");
        FRWheel = transform.Find("FR/Wheel");
        RLWheel = transform.Find("RL/Wheel");
        RRWheel = transform.Find("RR/Wheel");

        // Captured before SetCamber moves the pivots, so camber is always applied from the
        // original positions.
        front_offset = FL.transform.parent.localPosition.x;
        rear_offset = RL.transform.parent.localPosition.x;

        // Lowers the centre of mass by 0.25 and moves it forward by 0.2 from the collider-derived
        // default, which makes the body resist rolling.
        GetComponent<Rigidbody>().centerOfMass += new Vector3(0f, -0.25f, 0.2f);

        Cam = transform.Find("CAM");
        CamTargetPos = Cam.localPosition;

        // All four wheels name their disk "g_Brake_Disk_LF"; each disk is nudged 0.0006 outward on
        // local x.
        FLWheel.Find("WHEEL/g_Brake_Disk_LF").localPosition += new Vector3(0.0006f, 0, 0);
        FRWheel.Find("WHEEL/g_Brake_Disk_LF").localPosition += new Vector3(0.0006f, 0, 0);
        RLWheel.Find("WHEEL/g_Brake_Disk_LF").localPosition += new Vector3(0.0006f, 0, 0);
        RRWheel.Find("WHEEL/g_Brake_Disk_LF").localPosition += new Vector3(0.0006f, 0, 0);

        // Destroy is deferred to the end of the frame, so the old "Rims" object still exists under
        // the same name right now; SetRim only looks up "WHEEL/Rims" after Start's short wait.
        Destroy(FLWheel.Find("WHEEL/Rims").gameObject);
        Destroy(FLWheel.Find("WHEEL/front1").gameObject);
        GameObject fl_rims = Instantiate(rim_asset, FLWheel.Find("WHEEL").position, FLWheel.Find("WHEEL").rotation);
        fl_rims.transform.parent = FLWheel.Find("WHEEL");
        fl_rims.transform.localPosition = Vector3.zero;
        fl_rims.transform.localRotation = Quaternion.identity;
        fl_rims.transform.localScale = new Vector3(1, 1, 1);
        fl_rims.name = "Rims";

        // Sizes the array for all four wheels; with 3 meshes per rim it holds 12 entries, with FR
        // at 3 to 5, RL at 6 to 8 and RR at 9 to 11.
        int rim_meshes = fl_rims.GetComponent<Rim_Asset>().meshes.Length;
        rims_paints = new MeshRenderer[rim_meshes * 4];
        for (int i = 0; i < fl_rims.GetComponent<Rim_Asset>().meshes.Length; i++)
        {
            rims_paints[i] = fl_rims.GetComponent<Rim_Asset>().meshes[i];
        }

        Destroy(FRWheel.Find("WHEEL/Rims").gameObject);
        Destroy(FRWheel.Find("WHEEL/front1").gameObject);
        GameObject fr_rims = Instantiate(rim_asset, FRWheel.Find("WHEEL").position, FRWheel.Find("WHEEL").rotation);
        fr_rims.transform.parent = FRWheel.Find("WHEEL");
        fr_rims.transform.localPosition = Vector3.zero;
        fr_rims.transform.localRotation = Quaternion.identity;
        fr_rims.transform.localScale = new Vector3(1, 1, 1);
        fr_rims.name = "Rims";
        for (int i = 0; i < fr_rims.GetComponent<Rim_Asset>().meshes.Length; i++)
        {
            rims_paints[rim_meshes + i] = fr_rims.GetComponent<Rim_Asset>().meshes[i];
        }

        Destroy(RLWheel.Find("WHEEL/Rims").gameObject);
        Destroy(RLWheel.Find("WHEEL/front1").gameObject);
        GameObject rl_rims = Instantiate(rim_asset, RLWheel.Find("WHEEL").position, RLWheel.Find("WHEEL").rotation);
        rl_rims.transform.parent = RLWheel.Find("WHEEL");
        rl_rims.transform.localPosition = Vector3.zero;
        rl_rims.transform.localRotation = Quaternion.identity;
        rl_rims.transform.localScale = new Vector3(1, 1, 1);
        rl_rims.name = "Rims";
        for (int i = 0; i < rl_rims.GetComponent<Rim_Asset>().meshes.Length; i++)
        {
            rims_paints[rim_meshes * 2 + i] = rl_rims.GetComponent<Rim_Asset>().meshes[i];
        }

        Destroy(RRWheel.Find("WHEEL/Rims").gameObject);
        Destroy(RRWheel.Find("WHEEL/front1").gameObject);
        GameObject rr_rims = Instantiate(rim_asset, RRWheel.Find("WHEEL").position, RRWheel.Find("WHEEL").rotation);
        rr_rims.transform.parent = RRWheel.Find("WHEEL");
        rr_rims.transform.localPosition = Vector3.zero;
        rr_rims.transform.localRotation = Quaternion.identity;
        rr_rims.transform.localScale = new Vector3(1, 1, 1);
        rr_rims.name = "Rims";
        for (int i = 0; i < rr_rims.GetComponent<Rim_Asset>().meshes.Length; i++)
        {
            rims_paints[rim_meshes * 3 + i] = rr_rims.GetComponent<Rim_Asset>().meshes[i];
        }

        // Runs once per car name, because it ends by writing NewCar = 1: white body, black rims
        // and neon, the current engine, wheel 0 and the prefab's gear ratios become the saved
        // defaults.
        if (!random_car && PlayerPrefs.GetInt(gameObject.name + "NewCar") != 1)
        {
            PlayerPrefs.SetFloat(gameObject.name + "BodyColorR", 1f);
            PlayerPrefs.SetFloat(gameObject.name + "BodyColorG", 1f);
            PlayerPrefs.SetFloat(gameObject.name + "BodyColorB", 1f);
            PlayerPrefs.SetFloat(gameObject.name + "RimsColorR", 0f);
            PlayerPrefs.SetFloat(gameObject.name + "RimsColorG", 0f);
            PlayerPrefs.SetFloat(gameObject.name + "RimsColorB", 0f);
            PlayerPrefs.SetFloat(gameObject.name + "NeonColorR", 0f);
            PlayerPrefs.SetFloat(gameObject.name + "NeonColorG", 0f);
            PlayerPrefs.SetFloat(gameObject.name + "NeonColorB", 0f);
            PlayerPrefs.SetString(gameObject.name + "Engine", CurrentEngine);

            // Flags the index of the starting engine with 1 under its own key, next to the engine
            // name saved above.
            for (int i = 0; i < Engines.Length; i++)
            {
                if (CurrentEngine == Engines[i])
                {
                    PlayerPrefs.SetInt(gameObject.name + "Engine" + i.ToString(), 1);
                }
            }

            PlayerPrefs.SetInt(gameObject.name + "Wheel", 0);
            PlayerPrefs.SetFloat(gameObject.name + "Gear1", gears[0]);
            PlayerPrefs.SetFloat(gameObject.name + "Gear2", gears[1]);
            PlayerPrefs.SetFloat(gameObject.name + "Gear3", gears[2]);
            PlayerPrefs.SetFloat(gameObject.name + "Gear4", gears[3]);
            PlayerPrefs.SetFloat(gameObject.name + "Gear5", gears[4]);
            PlayerPrefs.SetFloat(gameObject.name + "Gear6", gears[5]);
            // The seventh ratio is saved only for seven-speed gear arrays, matching the check in
            // SetGearBox.
            if (gears.Length > 6)
            {
                PlayerPrefs.SetFloat(gameObject.name + "Gear7", gears[6]);
            }
            PlayerPrefs.SetInt(gameObject.name + "NewCar", 1);
        }

        // Leaves score_manager null in scenes without a DriftScore, which disables the scoring
        // block in FixedUpdate.
        if (FindObjectOfType<DriftScore>() != null)
        {
            score_manager = FindObjectOfType<DriftScore>();
        }

        // Smoke is parented to each wheel collider; the front instances start inactive, while the
        // rear ones are left active.
        GameObject fl_smoke = Instantiate(smoke, FL.transform.position, Quaternion.identity);
        fl_smoke.transform.parent = FL.transform;
        fl_smoke.name = "smoke";
        fl_smoke.SetActive(false);

        GameObject fr_smoke = Instantiate(smoke, FR.transform.position, Quaternion.identity);
        fr_smoke.transform.parent = FR.transform;
        fr_smoke.name = "smoke";
        fr_smoke.SetActive(false);

        GameObject rl_smoke = Instantiate(smoke, RL.transform.position, Quaternion.identity);
        rl_smoke.transform.parent = RL.transform;
        rl_smoke.name = "smoke";

        GameObject rr_smoke = Instantiate(smoke, RR.transform.position, Quaternion.identity);
        rr_smoke.transform.parent = RR.transform;
        rr_smoke.name = "smoke";
    }

    /// <summary>
    /// Tints the neon material and shows the "neon" child only for a colour that is neither black
    /// nor fully transparent.
    /// </summary>
    public void SetNeonColor(Color color)
    {
        NeonColorMaterial.color = color;

        if (color == Color.black || color == Color.clear)
        {
            transform.Find("neon").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("neon").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Any non-black gloss makes the paint fully metallic and adds emission of gloss / 3.8, so
    /// white gloss gives about 0.26 per channel; black gloss gives a matte 0.1 metallic with no
    /// emission.
    /// </summary>
    public void SetBodyColor(Color color, Color gloss)
    {

        BodyColorMaterial.color = color;

        if (gloss != Color.black)
        {
            BodyColorMaterial.SetFloat("_Metallic", 1f);
            BodyColorMaterial.SetColor("_EmissionColor", (gloss) / 3.8f);
        }
        else
        {
            BodyColorMaterial.SetFloat("_Metallic", 0.1f);
            BodyColorMaterial.SetColor("_EmissionColor", Color.black);
        }

        // Kept so SetDecal(0) can restore the plain paint after a livery.
        BodyColor = color;
    }


    /// <summary>
    /// Renderers with one material are tinted directly; those with several have their second
    /// material tinted, so the rim colour slot must be index 1.
    /// </summary>
    public void SetRimsColor(Color color)
    {
        for (int i = 0; i < rims_paints.Length; i++)
        {
            if (rims_paints[i].materials.Length == 1)
            {
                rims_paints[i].material.color = color;
            }
            else
            {
                rims_paints[i].materials[1].color = color;
            }

        }
        RimsColor = color;
    }

    /// <summary>
    /// Each loop stops at childCount - 1, so the last child of every Rims object is never toggled;
    /// Start's AI branch picks rims from that same reduced range.
    /// </summary>
    public void SetRim(int rim)
    {
        current_rims = rim;
        for (int i = 0; i < FLWheel.transform.Find("WHEEL/Rims").childCount - 1; i++)
        {
            if (i == rim)
            {
                FLWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                FLWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < FRWheel.transform.Find("WHEEL/Rims").childCount - 1; i++)
        {
            if (i == rim)
            {
                FRWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                FRWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < RLWheel.transform.Find("WHEEL/Rims").childCount - 1; i++)
        {
            if (i == rim)
            {
                RLWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RLWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < RRWheel.transform.Find("WHEEL/Rims").childCount - 1; i++)
        {
            if (i == rim)
            {
                RRWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RRWheel.transform.Find("WHEEL/Rims").GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reloads the saved ratios into gears; it relies on the keys Awake wrote, since a missing key
    /// reads back as 0.
    /// </summary>
    public void SetGearBox()
    {
        gears[0] = PlayerPrefs.GetFloat(gameObject.name + "Gear1");
        gears[1] = PlayerPrefs.GetFloat(gameObject.name + "Gear2");
        gears[2] = PlayerPrefs.GetFloat(gameObject.name + "Gear3");
        gears[3] = PlayerPrefs.GetFloat(gameObject.name + "Gear4");
        gears[4] = PlayerPrefs.GetFloat(gameObject.name + "Gear5");
        gears[5] = PlayerPrefs.GetFloat(gameObject.name + "Gear6");

        if (gears.Length > 6)
        {
            gears[6] = PlayerPrefs.GetFloat(gameObject.name + "Gear7");
        }
    }

    /// <summary>
    /// Weights per upgrade level are 5 for pistons, 4 for exhaust, 3 for intake, 40 for turbo and 6
    /// for ECU; e.g. pistons 2 and turbo 1 give THP 50.
    /// </summary>
    public void SetPower()
    {
        THP = PlayerPrefs.GetInt(gameObject.name + "Pistons") * 5 + PlayerPrefs.GetInt(gameObject.name + "Exhaust") * 4 +
        PlayerPrefs.GetInt(gameObject.name + "Intake") * 3 + PlayerPrefs.GetInt(gameObject.name + "Turbo") * 40 + PlayerPrefs.GetInt(gameObject.name + "ECU") * 6;

        // Only turns the turbo on; a level of 0 leaves Turbo as it was.
        if (PlayerPrefs.GetInt(gameObject.name + "Turbo") > 0)
        {
            Turbo = true;
        }
    }

    /// <summary>
    /// Adds v to a base travel of 0.21 on all four wheels and stores v for network sync.
    /// </summary>
    public void SetDrop(float v)
    {
        current_drop = v;
        FL.suspensionDistance = 0.21f + v; FR.suspensionDistance = 0.21f + v;
        RL.suspensionDistance = 0.21f + v; RR.suspensionDistance = 0.21f + v;
    }

    /// <summary>
    /// Left and right pivots tilt in opposite directions by v + 1 degrees and shift by v / 230 -
    /// 0.017; e.g. v 5 gives FL a roll of -6 and moves it about 0.0047 inward from front_offset.
    /// </summary>
    public void SetCamber(float v)
    {
        FL.transform.parent.localEulerAngles = new Vector3(0, 0, -(v) - 1);
        FR.transform.parent.localEulerAngles = new Vector3(0, 0, v + 1);
        RL.transform.parent.localEulerAngles = new Vector3(0, 0, -(v) - 1);
        RR.transform.parent.localEulerAngles = new Vector3(0, 0, v + 1);
        FL.transform.parent.localPosition = new Vector3(front_offset - v / 230f + 0.017f, FL.transform.parent.localPosition.y, FL.transform.parent.localPosition.z);
        FR.transform.parent.localPosition = new Vector3(-(front_offset) + v / 230f - 0.017f, FR.transform.parent.localPosition.y, FR.transform.parent.localPosition.z);
        RL.transform.parent.localPosition = new Vector3(rear_offset - v / 230f + 0.017f, RL.transform.parent.localPosition.y, RL.transform.parent.localPosition.z);
        RR.transform.parent.localPosition = new Vector3(-(rear_offset) + v / 230f - 0.017f, RR.transform.parent.localPosition.y, RR.transform.parent.localPosition.z);
    }

    /// <summary>
    /// Scales each wheel pivot's height and depth to 0.79 + v, while the width stays at 0.82.
    /// </summary>
    public void SetRadius(float v)
    {
        FL.transform.parent.localScale = new Vector3(0.82f, 0.79f + v, 0.79f + v);
        FR.transform.parent.localScale = new Vector3(0.82f, 0.79f + v, 0.79f + v);
        RL.transform.parent.localScale = new Vector3(0.82f, 0.79f + v, 0.79f + v);
        RR.transform.parent.localScale = new Vector3(0.82f, 0.79f + v, 0.79f + v);
    }

    /// <summary>
    /// Shows the child at id and hides the rest, so an out-of-range id hides every bumper; the
    /// three setters after it work the same way.
    /// </summary>
    public void SetFrontBumper(int id)
    {
        for (int i = 0; i < FrontBumpers.childCount; i++)
        {
            if (id == i)
            {
                FrontBumpers.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                FrontBumpers.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    public void SetRearBumper(int id)
    {
        for (int i = 0; i < RearBumpers.childCount; i++)
        {
            if (id == i)
            {
                RearBumpers.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                RearBumpers.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    public void SetSideSkirts(int id)
    {
        for (int i = 0; i < SideSkirts.childCount; i++)
        {
            if (id == i)
            {
                SideSkirts.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                SideSkirts.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    public void SetWing(int id)
    {
        for (int i = 0; i < Wings.childCount; i++)
        {
            if (id == i)
            {
                Wings.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                Wings.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Same selection as the bumper setters, and it records the choice for late-joining players.
    /// </summary>
    public void SetExhaust(int id)
    {
        current_exhaust = id;
        for (int i = 0; i < Exhaust.childCount; i++)
        {
            if (id == i)
            {
                Exhaust.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                Exhaust.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Looks the name up in Engines and swaps the power curve, base power and engine clip; an
    /// unknown name leaves the current engine unchanged.
    /// </summary>
    public void SetEngine(string id)
    {
        for (int i = 0; i < Engines.Length; i++)
        {
            if (id == Engines[i])
            {
                CurrentEngine = id;
                HP = EngineCurves[i];
                RevEngineSound.clip = EngineSounds[i];
                // Playing is required after assigning a new clip, because changing
                // AudioSource.clip stops playback.
                RevEngineSound.Play();
                SHP = EnginePowers[i];
            }
        }
    }

    /// <summary>
    /// Decal 0 removes the texture and restores BodyColor; any other id applies liveries[id - 1]
    /// with a white tint so the texture shows its own colours.
    /// </summary>
    public void SetDecal(int id)
    {
        if (id == 0)
        {
            BodyColorMaterial.mainTexture = null;
            BodyColorMaterial.color = BodyColor;
        }
        else
        {
            BodyColorMaterial.mainTexture = liveries[id - 1];
            BodyColorMaterial.color = Color.white;
        }

    }
    #endregion
    /// <summary>
    /// Ownership is decided first; the owner then announces its player name to other clients, and
    /// an offline car is always owned.
    /// </summary>
    IEnumerator Start()
    {
        if (PhotonNetwork.connected)
        {
            isMine = netview.isMine;

            if (isMine)
            {
                netview.RPC("SendPlayerInfo", PhotonTargets.Others, PlayerPrefs.GetString("PlayerName"));
            }
        }
        else
        {
            isMine = true;
        }

        isOnline = PhotonNetwork.connected;

        // The short wait lets the rim objects that Awake destroyed be removed before SetRim
        // searches for "WHEEL/Rims".
        yield return new WaitForSeconds(0.01f);

            if (isMine)
            {
                if (AI == true)
                {
                        // AI cars get each ratio scaled by a random 0.93 to 1.07, so a 3.0 ratio
                        // becomes 2.79 to 3.21, plus random body parts.
                        AutoGearBox = true;
                        for (int i = 0; i < gears.Length; i++)
                           gears[i] *= Random.Range(0.93f, 1.07f);
                    SetFrontBumper(Random.Range(0, FrontBumpers.childCount));
                        SetRearBumper(Random.Range(0, RearBumpers.childCount));
                        SetSideSkirts(Random.Range(0, SideSkirts.childCount));
                        SetWing(Random.Range(0, Wings.childCount));
                        SetExhaust(Random.Range(0, Exhaust.childCount));
                        SetRim(Random.Range(0, rim_asset.transform.childCount - 1));
                    }
                    else
                {
                    // Gloss keys are not written by Awake's defaults and read as 0 until saved
                    // elsewhere, which gives a matte finish.
                    SetBodyColor(new Color(PlayerPrefs.GetFloat(gameObject.name + "BodyColorR"),
                   PlayerPrefs.GetFloat(gameObject.name + "BodyColorG"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorB")),
                    new Color(PlayerPrefs.GetFloat(gameObject.name + "BodyColorGlossR"),
                    PlayerPrefs.GetFloat(gameObject.name + "BodyColorGlossG"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorGlossB")));
                    SetRimsColor(new Color(PlayerPrefs.GetFloat(gameObject.name + "RimsColorR"),
                    PlayerPrefs.GetFloat(gameObject.name + "RimsColorG"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorB")));
                    SetGearBox();
                    SetFrontBumper(PlayerPrefs.GetInt(gameObject.name + "FrontBumper"));
                    SetRearBumper(PlayerPrefs.GetInt(gameObject.name + "RearBumper"));
                    SetSideSkirts(PlayerPrefs.GetInt(gameObject.name + "SideSkirts"));
                    SetWing(PlayerPrefs.GetInt(gameObject.name + "Wing"));
                    SetExhaust(PlayerPrefs.GetInt(gameObject.name + "Exhaust"));
                    SetEngine(PlayerPrefs.GetString(gameObject.name + "Engine"));
                    SetDecal(PlayerPrefs.GetInt(gameObject.name + "Vinyls"));
                    SetRim(PlayerPrefs.GetInt(gameObject.name + "Wheel"));
                    SetDrop(PlayerPrefs.GetFloat(gameObject.name + "Drop"));
                    SetCamber(PlayerPrefs.GetFloat(gameObject.name + "Camber"));
                    SetRadius(PlayerPrefs.GetFloat(gameObject.name + "Radius"));

                    sens = PlayerPrefs.GetFloat("Sensitivity");
                }

            // An AI car needs a Recorded_Drift in the scene, since it shares that object's arrays
            // and takes max_frames from their length.
            capture = FindObjectOfType<Recorded_Drift>();
                if (!AI)
                {
                    position_history = new Vector3[max_frames];
                    rotation_history = new Quaternion[max_frames];
                    throttle_history = new float[max_frames];
                    steering_history = new float[max_frames];
                }
                else
                {
                    position_history = capture.position_history;
                    rotation_history = capture.rotation_history;
                    throttle_history = capture.throttle_history;
                    steering_history = capture.steering_history;
                    max_frames = position_history.Length;
                }
                // gear starts at 0, so this first shift moves the car from neutral into first gear
                // after ShiftTime.
                StartCoroutine(ShiftUp());

            }
            else
            {
                // Remote copies are kinematic and have their colliders off; only SendData moves
                // them.
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<BoxCollider>().enabled = false;
                transform.Find("Roof").GetComponent<BoxCollider>().enabled = false;
                transform.Find("Headlights").gameObject.SetActive(false);
            }
        }
    

    [PunRPC]
    void SendPlayerInfo(string name)
    {
        GameObject placard = Instantiate(player_info, transform.position, transform.rotation);
        placard.transform.parent = transform;
        placard.transform.Find("name").GetComponent<TextMesh>().text = name;
    }

    /// <summary>
    /// Only plays while the turbo pitch is above 0.3; at full revs the louder variant is layered on
    /// top, and Random.Range(0, 10) &gt; 5 gives a 4-in-10 backfire chance when pitch is above 0.3.
    /// </summary>
    public void BOV()
    {
        if (BOV_played == false)
        {
            if (TurboSound.pitch > 0.3f)
            {
                if (RevEngineSound.pitch > 0.9f)
                {
                    FullBoostBOVSound.volume = TurboSound.volume * 4;
                    FullBoostBOVSound.Play();
                }
                BOVSound.volume = TurboSound.volume * 4;
                BOVSound.Play();
                if (RevEngineSound.pitch > 0.3f)
                {
                    if (Random.Range(0, 10) > 5)
                    {
                        ShotBackFire();
                    }
                }
                BOV_played = true;
            }
        }
    }

    /// <summary>
    /// The isPlaying check stops repeated calls from restarting the loop from its beginning.
    /// </summary>
    public void PlayRumble()
    {
        if (!RumbleSound.isPlaying)
        {
            RumbleSound.Play();
        }
    }

    public void StopRumble()
    {
        RumbleSound.Stop();
    }

    /// <summary>
    /// Toggled by the R key; frame is the shared cursor for both recording and playback.
    /// </summary>
    public bool Recording = false;

    int frame;

    Recorded_Drift capture;

    void FixedUpdate()
    {
        // Only the owner simulates physics and engine state; other copies take the else branch at
        // the end.
        if (isMine)
        {
            drift_angle = Mathf.Clamp(localVel.x / (1f + Mathf.Abs(localVel.z)) * 40f, -90f, 90f);

            if (!AI)
            {
                // Recording stops once frame reaches the buffer length, e.g. after 5000 samples by
                // default.
                if (Recording == true && frame < position_history.Length)
                {
                    if (delay_timer < 0.1f / quality)
                    {
                        delay_timer += 0.02f;
                    }
                    else
                    {
                        position_history[frame] = transform.position;
                        rotation_history[frame] = transform.rotation;
                        throttle_history[frame] = ThrottleValue;
                        steering_history[frame] = SteerValue;
                        // The arrays are handed to the scene's Recorded_Drift on every sample, so
                        // a replay can read them while recording is in progress.
                        Recorded_Drift recorded = FindObjectOfType<Recorded_Drift>();
                        recorded.position_history = position_history;
                        recorded.rotation_history = rotation_history;
                        recorded.throttle_history = throttle_history;
                        recorded.steering_history = steering_history;
                        frame++;
                        delay_timer = 0f;
                    }
                }
            }
            else
            {
                // The pose applied below comes from position_history[frame] after any advance, so
                // the ghost eases 10% per step toward the next sample rather than snapping to it.
                if (position_history.Length > 0)
                {

                    Vector3 position = position_history[frame];
                    Quaternion rotation = rotation_history[frame];
                    if (delay_timer < 0.1f / quality)
                    {
                        delay_timer += 0.02f;
                    }
                    else
                    {
                        position = position_history[frame];
                        rotation = rotation_history[frame];
                        ThrottleValue = throttle_history[frame];
                        // Replayed steering is cut to two thirds of the recorded value.
                        SteerValue = steering_history[frame] / 1.5f;
                        // Playback loops back to the first sample after the last one.
                        if (frame < max_frames - 1) frame++;
                        else frame = 0;
                        delay_timer = 0f;
                    }



                    transform.position = Vector3.Lerp(transform.position, position_history[frame], 0.1f);
                    transform.rotation = Quaternion.Slerp(transform.rotation, rotation_history[frame], 0.1f);
                }
            }


            // Wheel speed is read from whichever axle is driven.
            if (DriveTrain < 0.5f)
                rpm = (Mathf.Abs(FL.rpm) + Mathf.Abs(FR.rpm)) / 2f;
            else
                rpm = (Mathf.Abs(RL.rpm) + Mathf.Abs(RR.rpm)) / 2f;

            Speed = GetComponent<Rigidbody>().velocity.magnitude * 2.4f;
            localVel = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);


            // Turbo volume aims at ThrottleValue / 2 * (pitch - 0.3); e.g. full throttle at pitch
            // 0.9 gives 0.3.
            if (Turbo == true)
            {
                TurboSound.volume = Mathf.Lerp(TurboSound.volume, 1f * ThrottleValue / 2f * Mathf.Clamp(RevEngineSound.pitch - 0.3f, 0f, 10f), 0.15f);
                TurboSound.pitch = Mathf.Lerp(TurboSound.pitch, RevEngineSound.pitch * 1f, 0.1f);
                FullBoostSound.pitch = 0.9f + TurboSound.pitch * 0.1f;

                // Full boost fades in toward 0.7 only with throttle on, the clutch nearly engaged,
                // turbo volume above 0.16 and pitch above 0.45; its volume later adds up to 17.5%
                // power through the (1 + volume / 4) factor.
                if (ThrottleValue > 0f && ClutchValue < 0.1f)
                {
                    if (TurboSound.volume > 0.16f)
                    {
                        if (RevEngineSound.pitch > 0.45)
                        {
                            FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0.7f, 0.04f);
                        }
                        else
                        {
                            FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0f, 0.2f);
                        }
                    }
                    else
                    {
                        FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0f, 0.2f);
                    }
                }
                else
                {
                    FullBoostSound.volume = Mathf.Lerp(FullBoostSound.volume, 0f, 0.2f);
                }

                // Lifting off the throttle is what triggers the blow-off valve; pressing throttle
                // rearms it.
                if (ThrottleValue > 0f)
                {
                    BOV_played = false; BF_played = false;
                }
                else
                {
                    BOV();
                }
            }
            else
            {
                TurboSound.volume = 0f;
            }

            RevEngineSound.volume = Mathf.Clamp(RevEngineSound.pitch * 0.4f * (1f + ThrottleValue), 0.1f, 1f);

            // In a forward gear, pitch follows wheel speed through the ratio, so the sound and the
            // HP curve both reflect the current gear.
            if (gear > 0)
            {
                if (!Shifting)
                {
                    // Below redline the engine revs normally; at or above it, the limiter in the
                    // else branch cuts pitch.
                    if (RevEngineSound.pitch < MaxRPM / 7000f)
                    {
                        if (ClutchValue > 0f)
                        {
                            // Target pitch is (1 - clutch) * (1 + rpm / 9) / (145 / ratio); e.g.
                            // ratio 3, rpm 400 and clutch 0 give about 0.94, eased at 9% per step
                            // and clamped to 0.1 through redline + 0.07.
                            RevEngineSound.pitch = Mathf.Lerp(RevEngineSound.pitch, Mathf.Clamp((1f - ClutchValue) * (1f + rpm / 9f) / (145f / gears[gear - 1]), 0.1f, MaxRPM / 7000f + 0.07f), 0.09f);
                            if (RevEngineSound.pitch < MaxRPM / 7000f)
                            {
                                // With the clutch partly open, throttle can rev the engine above
                                // what the wheels dictate.
                                RevEngineSound.pitch += (ThrottleValue / 19f) * ClutchValue * 2.4f;
                            }
                            else
                            {
                                // Hitting redline here drops pitch by 0.25, with a 1-in-3 backfire
                                // chance while pitch stays above 0.7.
                                RevEngineSound.volume = 0.3f;
                                RevEngineSound.pitch -= 0.25f;
                                if (Random.Range(0, 3) == 2)
                                {
                                    if (RevEngineSound.pitch > 0.7f)
                                    {
                                        ShotBackFire();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.15f;
                        FL.brakeTorque = (1f - DriveTrain) * 2000f;
                        FR.brakeTorque = (1f - DriveTrain) * 2000f;
                        RL.brakeTorque = DriveTrain * 2000f;
                        RR.brakeTorque = DriveTrain * 2000f;
                    }
                }
                else
                {
                    // During a shift, revs fall by 0.015 per step, with a 1-in-8 backfire chance
                    // above 0.7.
                    if (RevEngineSound.pitch > 0.15)
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.015f;
                        if (Random.Range(0, 8) == 4)
                        {
                            if (RevEngineSound.pitch > 0.7f)
                            {
                                ShotBackFire();
                            }
                        }
                    }
                }



                if (gear >= 0)
                {
                    // Power flows only while wheel rpm is below the gear's limit 150 / ratio *
                    // MaxRPM / 7000; e.g. ratio 3 at 7000 MaxRPM allows 1 + rpm / 10 < 50, so rpm
                    // under 490, and beyond that WHP becomes -30 engine braking.
                    if (1f + rpm / 10f < 150f / gears[gear - 1] * (MaxRPM / 7000f))
                    {
                        // In first gear below Speed 20, a launch formula ignores the HP curve:
                        // power is multiplied by 1 + 1 / (1 + Speed / 2), doubling it at rest and
                        // giving about 1.1 times at Speed 18.
                        if (gear == 1)
                        {
                            if (Speed > 20f)
                            {
                                if (!NOS_Active)
                                {
                                    // The gear factor 0.1 + ratio / 6 favours short gears, e.g.
                                    // 0.6 for ratio 3; NOS adds NOS_Power to the base power.
                                    WHP = (1f - ClutchValue) * ThrottleValue * (SHP + THP) * (1f + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                                }
                                else
                                {
                                    WHP = (1f - ClutchValue) * ThrottleValue * (SHP + THP + NOS_Power) * (1f + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                                }
                            }
                            else
                            {
                                WHP = ((SHP + THP) * (1f + 1f / (1f + Speed / 2))) * (1f - ClutchValue) * ThrottleValue;
                            }
                        }
                        else
                        {
                            if (!NOS_Active)
                            {
                                WHP = (1f - ClutchValue) * ThrottleValue * (SHP + THP) * (1f + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                            }
                            else
                            {
                                WHP = (1f - ClutchValue) * ThrottleValue * (SHP + THP + NOS_Power) * (1f + FullBoostSound.volume / 4f) * (0.1f + gears[gear - 1] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                            }
                        }
                    }
                    else
                    {
                        if(gear != 0)
                        WHP = -30f;
                    }
                }
            }
            else if (gear == -1)
            {
                // Reverse uses first gear's ratio and rev limit; with a manual box throttle drives
                // backward, while an automatic drives backward on the brake pedal.
                if (1f + rpm / 10f < 150f / gears[0] * (MaxRPM / 7000f))
                {

                    if (!AutoGearBox)
                    {
                        WHP = -ThrottleValue * (SHP + THP) * (0.1f + gears[0] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                    }
                    else
                    {
                        WHP = -BrakeValue * (SHP + THP) * (0.1f + gears[0] / 6f) * HP.Evaluate(RevEngineSound.pitch);
                    }
                }
                else
                {
                    WHP = -30f;
                }

                // Same pitch tracking as forward gears, but it eases faster, is clamped tighter
                // and gets a larger throttle gain.
                RevEngineSound.pitch = Mathf.Lerp(RevEngineSound.pitch, Mathf.Clamp((1f - ClutchValue) * (1f + rpm / 9f) / (145f / gears[0]), 0.1f, MaxRPM / 7000f + 0.01f), 0.2f);
                if (RevEngineSound.pitch < MaxRPM / 7000f)
                {
                    RevEngineSound.pitch += (ThrottleValue / 19f) * ClutchValue * 4.4f;
                }
                else
                {
                    RevEngineSound.volume = 0.3f;
                    RevEngineSound.pitch -= 0.15f;
                    if (Random.Range(0, 3) == 2)
                    {
                        if (RevEngineSound.pitch > 0.7f)
                        {
                            ShotBackFire();
                        }
                    }
                }
            }
            else
            {
                // Neutral gives no drive power and only free-revs the engine.
                WHP = 0f;
                if (!LaunchControl)
                {
                    // Free revs rise by ThrottleValue / 19 minus a 0.01 idle fall; at Speed 20 or
                    // more only the fall applies, and below pitch 0.1 there is no fall.
                    if (RevEngineSound.pitch < MaxRPM / 7000f)
                    {
                        if (RevEngineSound.pitch > 0.1f)
                        {
                            if (Speed < 20f)
                            {
                                RevEngineSound.pitch += (ThrottleValue / 19f) - 0.01f;
                            }
                            else
                            {
                                RevEngineSound.pitch += -0.01f;
                            }
                        }
                        else
                        {
                            RevEngineSound.pitch += ThrottleValue / 19f;
                        }
                    }
                    else
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.19f;
                        if (Random.Range(0, 3) == 2)
                        {
                            if (RevEngineSound.pitch > 0.7f)
                            {
                                ShotBackFire();
                            }
                        }
                    }
                }
                else
                {
                    // Launch control caps free revs at 0.75 with a gentler throttle gain, bouncing
                    // back by 0.13 at the cap.
                    if (RevEngineSound.pitch < 0.75f)
                    {
                        if (RevEngineSound.pitch > 0.1f)
                        {
                            RevEngineSound.pitch += (ThrottleValue / 25f) - 0.01f;
                        }
                        else
                        {
                            RevEngineSound.pitch += (ThrottleValue / 25f);
                        }
                    }
                    else
                    {
                        RevEngineSound.volume = 0.3f;
                        RevEngineSound.pitch -= 0.13f;
                        if (Random.Range(0, 3) == 2)
                        {
                            ShotBackFire();
                        }
                    }
                }
            }

            // Brake lights follow any brake input.
            if ((BrakeValue > 0f))
                Brakes.SetActive(true);
            else
                Brakes.SetActive(false);

            // While moving forward faster than 2, extra drag of 1000 times the brake input is
            // added on top of the wheel brakes.
            if (localVel.z > 2f)
            {
                GetComponent<Rigidbody>().AddForce(transform.forward * -(1000f * BrakeValue));
            }


            if (!AI)
            {
                
                if (gear >= 0)
                {
                    // Target angle is input * SteerLock / (1 + Speed / (55 * (1 + sens / 3))) plus
                    // counter-steer from sideways speed; e.g. full lock 40 at Speed 55 with sens 0
                    // gives 20, and sideways 2 at forward 15 adds 5.4.
                    FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock / (1f + Speed / (55f * (1f + (sens / 3f)))) + localVel.x / (1f + localVel.z / 15f) * 5.4f, 0.3f * (1f + sens / 2f)), -SteerLock, SteerLock);
                    FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock / (1f + Speed / (55f * (1f + (sens / 3f)))) + localVel.x / (1f + localVel.z / 15f) * 5.4f, 0.3f * (1f + sens / 2f)), -SteerLock, SteerLock);
                }
                else
                {
                    // In reverse there is no counter-steer, and the lock reduces faster with
                    // speed.
                    FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock / (1f + Speed / 45f), 0.25f), -SteerLock, SteerLock);
                    FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock / (1f + Speed / 45f), 0.25f), -SteerLock, SteerLock);
                }
            }
            else
            {
                // AI steering keeps full lock at any speed and uses a stronger counter-steer term.
                FL.steerAngle = Mathf.Clamp(Mathf.Lerp(FL.steerAngle, SteerValue * SteerLock + localVel.x / (1f + localVel.z / 12f) * 6f, 0.3f), -SteerLock, SteerLock);
                FR.steerAngle = Mathf.Clamp(Mathf.Lerp(FR.steerAngle, SteerValue * SteerLock + localVel.x / (1f + localVel.z / 12f) * 6f, 0.3f), -SteerLock, SteerLock);
            }

            if (!AI)
            {
                // Interior steering wheel turns 8 times the front wheel angle; both gauge needles
                // are smoothed before being applied.
                ang = Mathf.Lerp(ang, FL.steerAngle * 8f, 0.07f);
                spd = Mathf.Lerp(spd, rpm * 1.3f * speed_factor / 20f, 0.1f);
                dash_rpm = Mathf.Lerp(dash_rpm, RevEngineSound.pitch * 170f * rpm_factor, 0.2f);
                InteriorWheel.localEulerAngles = new Vector3(0, ang, 0);
                RPM_dash.localEulerAngles = new Vector3(0, dash_rpm, 0);
                Speed_dash.localEulerAngles = new Vector3(0, spd, 0);
                // The per-step change of the wheel angle drives the hand animation, so the hands
                // move only while the wheel is turning.
                delta_steer = ang - temp_ang;
                temp_ang = ang;

                driver_hands.SetFloat("Speed", delta_steer / 0.72f);
            }


            if (gear > 0)
            {
                // Per-gear speed cap: at Speed 110 / ratio a 20000 backward force is applied, e.g.
                // 110 for ratio 1.
                if (Speed >= 110f / gears[gear - 1])
                {
                    GetComponent<Rigidbody>().AddForce(transform.forward * -20000f);
                }
            }

            // The clutch re-engages at 9% per step below Speed 20 for a gentler pull-away and at
            // 40% otherwise.
            if (Speed < 20f)
            {
                ClutchValue = Mathf.Lerp(ClutchValue, 0f, 0.09f);
            }
            else
            {
                ClutchValue = Mathf.Lerp(ClutchValue, 0f, 0.4f);
            }

            if (ebrake_kick > 0f)
            {
                ebrake_kick -= 0.04f;
            }

            // ebrake_kicked makes the kick fire once per handbrake release rather than every step
            // the handbrake is off.
            if(EBrakeValue == 0f)
            {
                if (!ebrake_kicked) { ebrake_kick = 1f; ebrake_kicked = true; }
            }
            else
            {
                ebrake_kicked = false;
            }

            // Motor torque is set every step from this step's WHP, so drive force stops at once
            // when WHP reaches 0.
            FL.motorTorque = WHP * (1f - DriveTrain) * 12f;
            FR.motorTorque = WHP * (1f - DriveTrain) * 12f;
            RL.motorTorque = WHP * DriveTrain * 12f;
            RR.motorTorque = WHP * DriveTrain * 12f;

            // Manual box: front brakes at 2200 times the input, rear at 1000 times the input plus
            // 5000 times the handbrake.
            if (!AutoGearBox)
            {
                FL.brakeTorque = BrakeValue * 2200;
                FR.brakeTorque = BrakeValue * 2200;
                RL.brakeTorque = BrakeValue * 1000f + EBrakeValue * 5000;
                RR.brakeTorque = BrakeValue * 1000f + EBrakeValue * 5000;
            }
            else
            {
                // The automatic box uses the normal brakes only while moving forward, and a
                // forward roll cancels reverse.
                if (localVel.z > 0.1f)
                {
                    FL.brakeTorque = BrakeValue * 2200;
                    FR.brakeTorque = BrakeValue * 2200;
                    RL.brakeTorque = BrakeValue * 1000f + EBrakeValue * 5000;
                    RR.brakeTorque = BrakeValue * 1000f + EBrakeValue * 5000;
                    if (gear < 0)
                    {
                        gear = 1;
                    }
                }
                else
                {
                    // When stopped or rolling back, the brake pedal selects reverse and throttle
                    // selects first gear, so holding brake brings the car to rest and then backs
                    // it up.
                    FL.brakeTorque = 0f;
                    FR.brakeTorque = 0f;
                    RL.brakeTorque = EBrakeValue * 5000;
                    RR.brakeTorque = EBrakeValue * 5000;
                    if (ThrottleValue == 0)
                    {
                        if (BrakeValue > 0)
                        {
                            gear = -1;
                        }
                    }
                    else
                    {
                        gear = 1;
                    }
                }
            }

            if (!WaitMode)
            {
                if (AutoGearBox && !Shifting && gear > 0)
                {
                    // Upshift needs pitch above MaxRPM / 7200 (0.972 at 7000) and Speed above 70 /
                    // ratio; downshift needs pitch below two thirds of that and Speed below 50 /
                    // ratio.
                    if (RevEngineSound.pitch > MaxRPM / 7200f && Speed > 70f / gears[gear - 1])
                    {
                        // StartCoroutine runs ShiftUp up to its first wait immediately, so
                        // Shifting is already true and the next step cannot start a second shift.
                        StartCoroutine(ShiftUp());
                    }
                    if (gear > 1)
                    {
                        if (RevEngineSound.pitch < (MaxRPM / 7200f) / 1.5f && Speed < 50f / gears[gear - 1])
                        {
                            StartCoroutine(ShiftDown());
                        }
                    }
                }
            }
            else
            {
                // Held in neutral with the handbrake until WaitMode is cleared.
                EBrakeValue = 1f;
                gear = 0;
            }


            if (!AI)
            {
                if (Driveble)
                {
                    // Only Windows builds and the editor read the keyboard here, while mobile
                    // builds read steering only; other platforms get no input from this method.
                    if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        PC_Control();
                    }

                    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                    {
                        Mobile_Control();
                    }
                }
                else
                {
                    // A non-drivable car is parked with the handbrake on and a slight fixed steer.
                    ThrottleValue = 0f;
                    BrakeValue = 0f;
                    EBrakeValue = 1f;
                    SteerValue = 0.15f;
                }
            }
            else
            {
                AutoGearBox = true;
            }

            if (gear != -1)
            {
                // Camera yaw follows the slide, up to plus or minus 50 degrees, while its height
                // and depth shift with speed, throttle, brake and slip.
                Cam.localEulerAngles = new Vector3(0, Mathf.Clamp(localVel.x / (1f + Mathf.Abs(localVel.z)) * 15f , -50f, 50f), 0);
                Cam.localPosition = Vector3.Lerp(Cam.localPosition, new Vector3(CamTargetPos.x, CamTargetPos.y - Mathf.Abs(Mathf.Clamp(localVel.x / (1f + Mathf.Abs(localVel.z)) * 15f, -20f, 20f) / 50f), Speed / 120f - ThrottleValue * 0.1f + BrakeValue * 0.22f + Mathf.Abs(Mathf.Clamp(localVel.x / (1f + Mathf.Abs(localVel.z)) * 20 , -20f, 20f) / 30f)), 0.07f);
            }
            else
            {
                // In reverse the camera turns to face backward from its rest position.
                Cam.localEulerAngles = new Vector3(0, 180, 0);
                Cam.localPosition = CamTargetPos;
            }

            // While sliding sideways faster than 1, throttle pushes the body further along the
            // slide, up to 3000 force at a sideways speed of 2, which keeps drifts going.
            if (Mathf.Abs(localVel.x) > 1f)
            {
                GetComponent<Rigidbody>().AddForce(transform.right * (Mathf.Clamp(localVel.x, -2f, 2f) * 1500f) * ThrottleValue);
            }

            // Wheel RPM times 6 gives degrees per second of spin for the visuals.
            FLWheel.Rotate(((FL.rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            // Front wheel yaw is set to the steer angle minus the roll angle, so the camber tilt
            // is not added on top of the steering.
            FLWheel.localEulerAngles = new Vector3(FLWheel.localEulerAngles.x, FL.steerAngle - FLWheel.localEulerAngles.z, FLWheel.localEulerAngles.z);
            FRWheel.Rotate(((FR.rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            FRWheel.localEulerAngles = new Vector3(FRWheel.localEulerAngles.x, FR.steerAngle - FRWheel.localEulerAngles.z, FRWheel.localEulerAngles.z);
            RLWheel.Rotate(((RL.rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            RRWheel.Rotate(((RR.rpm / 60f) * 360f) * Time.deltaTime, 0, 0);

            // Runs after the spin, so only the world position comes from the collider's pose.
            ApplyLocalPositionToVisuals(FL);
            ApplyLocalPositionToVisuals(FR);
            ApplyLocalPositionToVisuals(RL);
            ApplyLocalPositionToVisuals(RR);

            if (!RaceMode)
            {
                SetFriction(FL);
                SetFriction(FR);
                SetFriction(RL);
                SetFriction(RR);
            }
            else
            {
                SetFrictionRace(FL);
                SetFrictionRace(FR);
                SetFrictionRace(RL);
                SetFrictionRace(RR);
            }


            // Drift scoring counts only outside the "menu" scene, on a drivable car.
            if (score_manager != null && Application.loadedLevelName != "menu" && Driveble)
            {
                RR.GetGroundHit(out hitR);
                RL.GetGroundHit(out hitL);
                // Drifting requires both rear wheels grounded, Speed of at least 20, a forward
                // gear and sideways slip above 0.4 on both rear wheels; every other case clears
                // the flag.
                if (hitL.collider != null && hitR.collider != null)
                {
                    if (Speed >= 20f)
                    {
                        if (gear > 0)
                        {
                            if (Mathf.Abs(hitL.sidewaysSlip) > 0.4f && Mathf.Abs(hitR.sidewaysSlip) > 0.4f)
                            {
                                score_manager.drifting = true;
                            }
                            else
                            {
                                score_manager.drifting = false;
                            }
                        }
                        else
                        {
                            score_manager.drifting = false;
                        }
                    }
                    else
                    {
                        score_manager.drifting = false;
                    }
                }
                else
                {
                    score_manager.drifting = false;
                }
            }

            // Pose, engine pitch, wheel rpm and steer angle are sent to every other client each
            // physics step.
            if (isOnline)
            {
                netview.RPC("SendData", PhotonTargets.Others, transform.position, transform.eulerAngles, RevEngineSound.pitch, rpm, FL.steerAngle);
            }
        }
        else
        {
            // Remote copies drive their wheel visuals from the received rpm and steer angle
            // instead of their own colliders.
            ApplyLocalPositionToVisuals(FL);
            ApplyLocalPositionToVisuals(FR);
            ApplyLocalPositionToVisuals(RL);
            ApplyLocalPositionToVisuals(RR);

            FLWheel.Rotate(((rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            FLWheel.localEulerAngles = new Vector3(FLWheel.localEulerAngles.x, FL.steerAngle - FLWheel.localEulerAngles.z, FLWheel.localEulerAngles.z);
            FRWheel.Rotate(((rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            FRWheel.localEulerAngles = new Vector3(FRWheel.localEulerAngles.x, FR.steerAngle - FRWheel.localEulerAngles.z, FRWheel.localEulerAngles.z);
            RLWheel.Rotate(((rpm / 60f) * 360f) * Time.deltaTime, 0, 0);
            RRWheel.Rotate(((rpm / 60f) * 360f) * Time.deltaTime, 0, 0);

            RevEngineSound.volume = 0.7f;
                            
                            // Position eases 15% per step toward the last received pose, while
                            // rotation snaps to it.
                            transform.position = Vector3.Lerp(transform.position, target_pos, 0.15f);
                transform.eulerAngles = target_rot;
                // Remote cars farther than 80 from the main camera hide their model and shadow;
                // the activeInHierarchy checks avoid toggling them every step.
                if(Vector3.Distance(transform.position, Camera.main.transform.position) < 80f)
            {
                if(!transform.Find("Model").gameObject.activeInHierarchy)
                {
                    transform.Find("shadow").gameObject.SetActive(true);
                    transform.Find("Model").gameObject.SetActive(true);
                }
            }
            else
            {
                if (transform.Find("Model").gameObject.activeInHierarchy)
                {
                    transform.Find("shadow").gameObject.SetActive(false);
                    transform.Find("Model").gameObject.SetActive(false);
                }
            }
        }
    }
    

    /// <summary>
    /// Randomizes backfire volume (0.5 to 1) and pitch (1.1 to 1.3), briefly dips the engine volume
    /// and emits one particle from the backfire system and from its first child system.
    /// </summary>
    public void ShotBackFire()
    {
        BackfireSound.volume = Random.Range(0.5f, 1f);
        RevEngineSound.volume = 0.1f; 
        BackfireSound.pitch = Random.Range(1.1f, 1.3f);
        BackfireSound.Play();
            Backfire.Emit(1);
        Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
    }

    /// <summary>
    /// Jitters the main camera by up to 0.1 degree per axis, reduced at speed; e.g. at Speed 90 the
    /// range shrinks to 0.01.
    /// </summary>
    public void ShakeCam()
    {
        GameObject.FindGameObjectWithTag("MainCamera").transform.Rotate(Random.Range(-0.1f, 0.1f) / (1f + Speed / 10f), Random.Range(-0.1f, 0.1f) / (1f + Speed / 10f), Random.Range(-0.1f, 0.1f) / (1f + Speed / 10f));
    }

    [PunRPC]
    void SendData(Vector3 pos, Vector3 rot, float engine_sound, float target_rpm, float angle)
    {
        target_pos = pos;
        target_rot = rot;
        RevEngineSound.pitch = engine_sound;
        rpm = target_rpm;
        FL.steerAngle = angle; FR.steerAngle = angle;
    }

 
    [PunRPC]
    void SendCarInfo(Vector3 body_color, Vector3 rims_color, 
        float drop, int rims, int exhaust, int misc, Vector3 body_gloss)
    {
        SetRim(rims);
        SetDrop(drop);
        SetBodyColor(new Color(body_color.x, body_color.y, body_color.z),
            new Color(body_gloss.x, body_gloss.y, body_gloss.z));
        SetRimsColor(new Color(rims_color.x, rims_color.y, rims_color.z));
        SetAPart("Misc", misc);
        SetAPart("Exhaust", exhaust);
    }

    /// <summary>
    /// Finds the category container by child name and shows only the child at index; an index out
    /// of range hides them all.
    /// </summary>
    public void SetAPart(string Category, int index)
    {
        Transform cat = transform.Find(Category);
        for (int i = 0; i < cat.childCount; i++)
        {
            if (i == index)
            {
                cat.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                cat.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Owner-only: the new player gets this car's colours from PlayerPrefs and its drop, rim and
    /// exhaust from the values last applied locally, followed by the owner's name.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (isMine)
        {
            // send info me about my car when new player arrived
            netview.RPC("SendCarInfo", player,
                new Vector3(PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorR"), 
                PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorG"), 
                PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorB")),
                new Vector3(PlayerPrefs.GetFloat(this.gameObject.name + "RimsColorR"), 
                PlayerPrefs.GetFloat(this.gameObject.name + "RimsColorG"), 
                PlayerPrefs.GetFloat(this.gameObject.name + "RimsColorB")), current_drop, current_rims, current_exhaust, current_misc,
                new Vector3(PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorGlossR"),
                PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorGlossG"),
                PlayerPrefs.GetFloat(this.gameObject.name + "BodyColorGlossB")));

            netview.RPC("SendPlayerInfo", player, PlayerPrefs.GetString("PlayerName"));
        }
    }

    void Update()
    {
        // Keyboard shortcuts apply only to player cars: shift up and down, launch control,
        // recording and gearbox mode.
        if (!AI)
        {
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                StartCoroutine(ShiftUp());
            }

            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                StartCoroutine(ShiftDown());
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                LaunchControl = !LaunchControl;
            }

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Pressing up while nearly stopped opens the clutch fully, so the launch starts
                // slipping and then engages through FixedUpdate's clutch decay.
                if (Speed < 10f)
                {
                    ClutchValue = 1f;
                }
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                Recording = !Recording;
            }

            if (Input.GetKeyDown(KeyCode.G))
            {
                AutoGearBox = !AutoGearBox;
            }
        }
    }

    /// <summary>
    /// Opens the clutch, rocks the body back with an impulse, and waits ShiftTime before moving up
    /// one gear, capped at gears.Length because gear numbers start at 1.
    /// </summary>
    public IEnumerator ShiftUp()
    {
        ClutchValue = 1f;
        Shifting = true;
        GetComponent<Rigidbody>().AddTorque(transform.right * 400f, ForceMode.Impulse);
        if (Turbo == true)
        {
            if (BOV_played == false)
            {
                // Random.Range(0, 10) > 2 gives a 7-in-10 backfire chance on turbo upshifts,
                // unless the blow-off valve has already sounded.
                if (Random.Range(0, 10) > 2)
                {
                    Backfire.Emit(1);
                    Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
                    BackfireSound.volume = RevEngineSound.volume;
                    BackfireSound.Play();
                }
            }
            TurboSound.volume = 0f;
        }
        RevEngineSound.volume = 0.4f;
        yield return new WaitForSeconds(ShiftTime);
        if (gear < gears.Length)
        {
            gear += 1;
        }
        // At high revs the clutch is left at 0.2 so power returns almost at once; otherwise it
        // restarts fully open and engages gradually.
        if (RevEngineSound.pitch > 0.7f)
        {
            ClutchValue = 0.2f;
        }
        else
        {
            ClutchValue = 1f;
        }
        GetComponent<Rigidbody>().AddTorque(transform.right * -400f, ForceMode.Impulse);
        Shifting = false;
    }

    /// <summary>
    /// Mirror of ShiftUp: the body rocks the other way and the gear drops by one, with -1 (reverse)
    /// as the floor; high revs give a 7-in-10 backfire chance.
    /// </summary>
    public IEnumerator ShiftDown()
    {
        ClutchValue = 1f;
        Shifting = true;
        GetComponent<Rigidbody>().AddTorque(transform.right * -400f, ForceMode.Impulse);

        yield return new WaitForSeconds(ShiftTime);

        if (RevEngineSound.pitch > 0.7f)
        {
            if (Random.Range(0, 10) > 2)
            {
                Backfire.Emit(1);
                Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
                BackfireSound.volume = RevEngineSound.volume;
                BackfireSound.Play();
            }
        }
        if (gear > -1)
        {
            gear -= 1;
        }
        ClutchValue = 1f;

        RevEngineSound.volume = 0.3f;
        GetComponent<Rigidbody>().AddTorque(transform.right * 400f, ForceMode.Impulse);
        Shifting = false;
    }

    /// <summary>
    /// Only the tilt control mode is handled here: sideways acceleration is doubled and clamped, so
    /// a tilt of 0.5 gives full lock.
    /// </summary>
    public void Mobile_Control()
    {
        if (PlayerPrefs.GetInt("ControlsMode") == 1)
        {
            SteerValue = Mathf.Clamp(Input.acceleration.x * 2f, -1, 1);
        }
    }


    /// <summary>
    /// Keys map to digital values, so throttle, brake and handbrake are always exactly 0 or 1;
    /// Space also opens the clutch.
    /// </summary>
    public void PC_Control()
    {
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            ThrottleValue = 1f;
        }
        else
        {
            ThrottleValue = 0f;
        }
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            BrakeValue = 1f;
        }
        else
        {
            BrakeValue = 0f;
        }
        if (Input.GetKey(KeyCode.Space))
        {
            ClutchValue = 1f; EBrakeValue = 1f;
        }
        else
        {
            EBrakeValue = 0f;
        }
        SteerValue = Input.GetAxis("Horizontal");
    }

    /// <summary>
    /// Copies only the collider's suspension-adjusted world position to the sibling "Wheel"
    /// transform, because spin and steer are applied in FixedUpdate.
    /// </summary>
    void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        Transform visualWheel = collider.transform.parent.transform.Find("Wheel");

        Vector3 position;
        Quaternion rotation;
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
    }

    /// <summary>
    /// Recomputes both grip stiffnesses from slip each step, and only when the wheel is grounded;
    /// an airborne wheel keeps its last curve.
    /// </summary>
    void SetFriction(WheelCollider wheel)
    {
        WheelFrictionCurve forwardFriction, sidewaysFriction;
        WheelHit hit; wheel.GetGroundHit(out hit);

        sidewaysFriction = wheel.sidewaysFriction;
        forwardFriction = wheel.forwardFriction;

        if (hit.collider != null)
        {
            if (wheel != FL && wheel != FR)
            {
                if (EBrakeValue == 0f)
                {
                    // Rear grip falls with sideways speed, forward slip, snow and the
                    // handbrake-release kick; driving straight with no slip gives 2.7 / 1.2 =
                    // 2.25.
                    sidewaysFriction.stiffness = 2.7f / (1f + Mathf.Abs(Mathf.Clamp(localVel.x, -Mathf.Abs(localVel.z) / 2.8f, Mathf.Abs(localVel.z)) / 2.8f) / (1f + Mathf.Abs(localVel.z)) * 0.6f) / (0.2f + (1f + Mathf.Abs(hit.forwardSlip * 5.8f))) / (1f + Snow) / (1f + ebrake_kick * 1f);
                    // The angle measure is localVel.x / (1 + |z|) * 90; at 130 or more throttle
                    // adds up to about 91% rear grip, and at 145 or more grip gains another 50%,
                    // which catches very wide slides.
                    if (Mathf.Abs(localVel.x / (1f + Mathf.Abs(localVel.z)) * 90f) >= 130f)
                    {
                        sidewaysFriction.stiffness *= 1f + (ThrottleValue / 1.1f);
                    }
                    if (Mathf.Abs(localVel.x / (1f + Mathf.Abs(localVel.z)) * 90f) >= 145f)
                    {
                        sidewaysFriction.stiffness *= 1.5f;
                    }
                }
                else
                {
                    // With the handbrake on, rear grip drops to 0.4 so the rear can break loose.
                    sidewaysFriction.stiffness = 0.4f / (1f + Snow);
                }
            }
            else
            {
                // Front grip is reduced less by slip than rear grip; driving straight it is 3.1 /
                // 1.2, about 2.58.
                sidewaysFriction.stiffness = 3.1f / (1f + Mathf.Abs(Mathf.Clamp(localVel.x, -Mathf.Abs(localVel.z), Mathf.Abs(localVel.z)) / 6f) / (1f + Mathf.Abs(localVel.z)) * 3f) / (0.2f + (1f + Mathf.Abs(hit.forwardSlip * 1.4f))) / (1f + Snow);
            }

            // Forward grip starts at 3.6 and falls as the wheel slides sideways, with twice the
            // kick effect of the rear sideways term.
            forwardFriction.stiffness = 3.6f / (1f + Mathf.Abs(hit.sidewaysSlip * 2f)) / (1f + Snow) / (1f + ebrake_kick * 2f);
            if (Mathf.Abs(localVel.x / (1f + Mathf.Abs(localVel.z)) * 90f) >= 140f)
            {
                forwardFriction.stiffness /= 1.1f;
            }

            // The curves are structs, so the modified copies must be assigned back to take effect.
            wheel.forwardFriction = forwardFriction;
            wheel.sidewaysFriction = sidewaysFriction;
        }
    }

    /// <summary>
    /// An alternative tuning without the velocity terms: driving straight, the rear gets 4 / 1.9,
    /// about 2.1, the front 5.5 / 1.9, about 2.89, and the handbrake drops the rear to 0.2.
    /// </summary>
    void SetFrictionSLRR(WheelCollider wheel)
    {
        WheelFrictionCurve forwardFriction, sidewaysFriction;
        WheelHit hit; wheel.GetGroundHit(out hit);

        sidewaysFriction = wheel.sidewaysFriction;
        forwardFriction = wheel.forwardFriction;

        if (hit.collider != null)
        {
            if (wheel != FL && wheel != FR)
            {
                if (EBrakeValue == 0f)
                {
                    sidewaysFriction.stiffness = 4f / (0.9f + (1f + Mathf.Abs(hit.forwardSlip * 7.5f))) / (1f + Snow);
                }
                else
                {
                    sidewaysFriction.stiffness = 0.2f / (1f + Snow);
                }
            }
            else
            {
                sidewaysFriction.stiffness = 5.5f / (0.9f + (1f + Mathf.Abs(hit.forwardSlip * 2.5f))) / (1f + Snow);
            }

            forwardFriction.stiffness = 3.6f / (1f + Mathf.Abs(hit.sidewaysSlip * 1.4f)) / (1f + Snow);

            wheel.forwardFriction = forwardFriction;
            wheel.sidewaysFriction = sidewaysFriction;
        }
    }

    /// <summary>
    /// Higher-grip tuning used when RaceMode is set: driving straight, the rear gets 5 / 1.9, about
    /// 2.63, and forward grip starts at 5.6.
    /// </summary>
    void SetFrictionRace(WheelCollider wheel)
    {
        WheelFrictionCurve forwardFriction, sidewaysFriction;
        WheelHit hit; wheel.GetGroundHit(out hit);

        sidewaysFriction = wheel.sidewaysFriction;
        forwardFriction = wheel.forwardFriction;

        if (hit.collider != null)
        {
            if (wheel != FL && wheel != FR)
            {
                if (EBrakeValue == 0f)
                {
                    sidewaysFriction.stiffness = 5f / (0.9f + (1f + Mathf.Abs(hit.forwardSlip * 1.2f))) / (1f + Snow) / (1f + ebrake_kick * 1f);
                }
                else
                {
                    sidewaysFriction.stiffness = 0.2f / (1f + Snow);
                }
            }
            else
            {
                sidewaysFriction.stiffness = 3.2f / (0.9f + (1f + Mathf.Abs(hit.forwardSlip * 1.1f))) / (1f + Snow);
            }

            forwardFriction.stiffness = 5.6f / (1f + Mathf.Abs(hit.sidewaysSlip * 1.4f)) / (1f + Snow) / (1f + ebrake_kick * 1f);

            wheel.forwardFriction = forwardFriction;
            wheel.sidewaysFriction = sidewaysFriction;
        }
    }

    /// <summary>
    /// Only impacts above Speed 5 with colliders tagged "Metallic" spawn crash effects and may dent
    /// the body.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if (Speed > 5f)
        {
            if (col.collider.CompareTag("Metallic") == true)
            {
                Instantiate(crash_fx, col.contacts[0].point, Quaternion.identity);
                if (Visual_Damage == true)
                {
                    // Reading MeshFilter.mesh gives this car its own mesh instance, so dents do
                    // not change other cars that share the asset.
                    Vector3[] vertices = body_mesh.mesh.vertices;
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        Vector3 v = body_mesh.transform.TransformPoint(vertices[i]) + mesh_offset;
                        // The dent radius grows with speed, 2 * Speed / 40, so it is 2 at Speed
                        // 40; vertices are compared in world space after adding mesh_offset.
                        if (Vector3.Distance(v, col.contacts[0].point) < 2f * Speed / 40f)
                        {
                            Debug.DrawLine(v - Vector3.up * 0.01f, v, Color.green, 2f);
                            // Dividing the local vertex pulls it toward the mesh origin, less for
                            // vertices nearer the contact; e.g. distance 1 at Speed 40 divides by
                            // about 1.022.
                            vertices[i] /= (1f + Vector3.Distance(v, col.contacts[0].point) * ((1f + Speed / 40f)) / 90f * Random.Range(0.99f, 1.01f));
                        }
                    }
                    body_mesh.mesh.vertices = vertices;
                    // Bounds are recalculated so culling matches the dented shape; normals are
                    // left unchanged.
                    body_mesh.mesh.RecalculateBounds();
                }
            }
        }
    }

    /// <summary>
    /// Rotates point about pivot by Euler angles in degrees; e.g. (1, 0, 0) about the origin by (0,
    /// 90, 0) gives (0, 0, -1).
    /// </summary>
    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 dir = point - pivot; // get point direction relative to pivot
        dir = Quaternion.Euler(angles) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point;
    }
}
