/*
 * Runs a car-garage main menu. FixedUpdate reads a set of mode flags each physics tick: it fades
 * the matching canvas groups in or out, turns a camera pivot from mouse or touch drag, and eases
 * the main camera toward the active target. Button handlers set those flags and step through
 * indices for cars, body parts, paints, tracks and engines, previewing each choice on the spawned
 * car. Ownership and selections are stored in PlayerPrefs under keys built from the car's name,
 * and gold is kept in ObscuredPrefs. GoBack reapplies the stored setup, so a preview only lasts
 * once an Install or Select method has written it.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

using UnityEngine.UI;

public class MenuNew : MonoBehaviour {

    /// <summary>
    /// Gold balance copied from the ObscuredPrefs "Gold" key by Start and ResetStats. Purchases
    /// read and write that key directly rather than this field.
    /// </summary>
    public ObscuredInt golds;
    public Text car_name;
    public Text cash_text;
    public Text gold_text;
    public GameObject music;
    /// <summary>
    /// Today's date as a culture-dependent short-date string. Start compares it with the stored
    /// "LastDay" to decide whether to open the bonus panel, and ClaimDayBonus saves it.
    /// </summary>
    public string date_now;

    public GameObject DayBonusMenu;
    public Color highligted_color;
    public Color disabled_color;

    /// <summary>
    /// The spawned Car instance, replaced by SpawnCar. Most handlers build PlayerPrefs keys from
    /// car.name, so they need a car to be spawned before they run.
    /// </summary>
    public Car car;
    /// <summary>
    /// Car prefabs, indexed by the saved "Car" int and by CurrentIndex while the "Car" part is
    /// being browsed.
    /// </summary>
    public GameObject[] cars;
    public Transform Spawn;
    /// <summary>
    /// The mode flags are read by FixedUpdate every tick to fade a CanvasGroup or switch a submenu
    /// on or off. The Go methods set them and GoBack clears them.
    /// </summary>
    public bool SelectionMode;
    public CanvasGroup SelectionModeGroup;
    public bool MainMenuMode;
    public CanvasGroup MainMenuGroup;
    public RectTransform selectionbutton;

    public bool TuningMode;
    public CanvasGroup TuningGroup;

    /// <summary>
    /// CurrentPartName is the name of the CamTargets entry picked in SelectPart, and it chooses the
    /// branch taken in NextPart, PrevPart, InstallPart and ResetPrice. CurrentIndex is the option
    /// being browsed; it starts at -1 so that the first NextPart lands on 0.
    /// </summary>
    public string CurrentPartName; public int CurrentPartIndex;
    public int CurrentIndex;

    public Image Race_Glow;
    public Image Selection_Glow;

    /// <summary>
    /// The main camera eases toward CamTarget each tick. CamTargets[0] is the default view, and
    /// SelectPart switches to the entry at the chosen part's index.
    /// </summary>
    public Transform CamTarget;
    public Transform[] CamTargets;

    /// <summary>
    /// targets and screen_points are parallel arrays: screen_points[i] is the on-screen label for
    /// targets[i]. screen_points must therefore be at least as long as targets.
    /// </summary>
    public Transform[] targets;
    public RectTransform[] screen_points;
    public Canvas canvas;

    /// <summary>
    /// Read once in Start from the CanvasScaler. It multiplies the pixel positions of the labels in
    /// selection mode.
    /// </summary>
    public float scale_factor;

    //Part Prices
    public int curent_part_index;
    /// <summary>
    /// Indexed by curent_part_index, which is the CamTargets index of the selected part. Every part
    /// index that SelectPart can accept, other than Car and Paint, needs an entry here and in
    /// part_prices_gold.
    /// </summary>
    public int[] part_prices;
    public int[] part_prices_gold;

    public int price;
    public int price_gold;
    public Text price_text;
    public Text price_gold_text;


    //Camera Move
    public float move_x;
    /// <summary>
    /// Per-tick rotation deltas, in degrees, added to CAM. They ease toward the drag input and
    /// decay toward zero, which gives the orbit its drift after release.
    /// </summary>
    public float move_y;
    public Transform CAM;
    //Paints
    public Color[] colors;
    public Color[] colors_gloss;
    public Color current_color;
    public Color current_color_gloss;

    /// <summary>
    /// The three most recent colors for the current paint target. They are reloaded from
    /// PlayerPrefs whenever the paint menu switches between body and rims.
    /// </summary>
    public Color[] recent_colors;
    public Color[] recent_colors_gloss;

    /// <summary>
    /// True when the paint tools edit the body and false for the rims. It decides which PlayerPrefs
    /// keys and which Car setter the paint code uses.
    /// </summary>
    public bool body;
    public GameObject paint_menu;

    //Settings
    public Slider volume_slider;
    public Slider music_slider;
    public Slider sens_slider;
    public bool SettingsMode;
    public CanvasGroup SettingsGroup;

    //Tracks

    public bool TracksMode;
    public GameObject TracksMenu;
    public Sprite[] tracks_icon;
    public Image current_track_icon;
    public int[] tracks_price;
    public int current_track;
    public Text track_price;
    public Text go_track_text;

    //Engines

    public bool EngineMode;
    public GameObject EngineMenu;
    public Sprite[] engines_icon;
    public Image engine_icon;
    public Text engine_price;
    public Text engine_name_text;
    public Text engine_power;
    public int current_engine;

    //Suspension
    public bool SuspensionMode;

    public GameObject SuspensionMenu;
    public Slider camber_slider;
    public Slider drop_slider;
    public Slider radius_slider;

    //Anim
    public Image Tint;
    /// <summary>
    /// Set by SpawnCar for the length of the car swap. While it is true, FixedUpdate fades Tint
    /// toward opaque and lets Tint catch clicks.
    /// </summary>
    bool tint_active;

    //Console
    public bool ConsoleMode;
    public GameObject Console;
    /// <summary>
    /// The text last entered in the console field; Console_Ok compares it with cash_code.
    /// </summary>
    public string code;
    public string cash_code;

    //Audio

    public AudioSource Click_Simple;
    public AudioSource Click_Buy;
    public AudioSource Click_Error;

    //FAQ

    public RectTransform finger;

    //Gold IAP

    public bool IAP_Gold_Mode;
    public GameObject IAP_Gold_Menu;

    /// <summary>
    /// The order matters: the palette and slider values are loaded first, and the car is spawned
    /// last, because SpawnCar and ResetStats depend on the state set up here.
    /// </summary>
    void Start() {
       //SET REAL DATE
        date_now = DateTime.Today.ToString("d");

        // Any day other than the stored one, including a first launch with no day stored yet,
        // opens the bonus panel at the slot saved in LastBonus.
        if (PlayerPrefs.GetString("LastDay") != date_now)
        {
            SetDayBonus(PlayerPrefs.GetInt("LastBonus"));
        }

       
        canvas = GetComponent<Canvas>();
        scale_factor = GetComponent<CanvasScaler>().scaleFactor;
        CamTarget = CamTargets[0];

        GenerateColors();

        // First-run defaults: starting cash, full volumes, two unlocked tracks and the finger
        // hint. The NewGame flag stops this block from running again.
        if (PlayerPrefs.GetInt("NewGame") != 1)
        {
            PlayerPrefs.SetInt("Cash", 1000);
            PlayerPrefs.SetFloat("Volume", 1);
            PlayerPrefs.SetFloat("MusicVolume", 1);
            PlayerPrefs.SetInt("Track0", 1);
            PlayerPrefs.SetInt("Track1", 1);
            finger.gameObject.SetActive(true);
            PlayerPrefs.SetInt("NewGame", 1);
        }

        //Set NewFAQ
        if (PlayerPrefs.GetInt("FAQ1") != 1)
        {
            finger.gameObject.SetActive(true);
            PlayerPrefs.SetInt("FAQ1", 1);
        }

        //Set FreeCoins
        if (ObscuredPrefs.GetInt("FreeGolds") != 1)
        {
            ObscuredPrefs.SetInt("Gold", 5);
            ObscuredPrefs.SetInt("FreeGolds", 1);
        }

        golds = ObscuredPrefs.GetInt("Gold");

        volume_slider.value = PlayerPrefs.GetFloat("Volume");
        music_slider.value = PlayerPrefs.GetFloat("MusicVolume");
        // Sensitivity gets no first-run default above, so until it is set it reads PlayerPrefs'
        // default of 0.
        sens_slider.value = PlayerPrefs.GetFloat("Sensitivity");

        AudioListener.volume = volume_slider.value;

        // Tint starts fully opaque. Since tint_active is false, FixedUpdate then fades it out,
        // which covers the first spawn.
        Tint.color = new Color(Tint.color.r, Tint.color.g, Tint.color.b, 1);

        // SpawnCar is a coroutine, so car is still null when ResetStats runs on the next line.
        // ResetStats skips the car name in that case, and SpawnCar calls it again after spawning.
        StartCoroutine(SpawnCar(PlayerPrefs.GetInt("Car")));
        ResetStats();

        // A music object is created only when none tagged "Music" exists, so an existing one is
        // not duplicated.
        if (GameObject.FindGameObjectWithTag("Music") == null)
        {
            Instantiate(music, Vector3.zero, Quaternion.identity);
        }


    }
    /// <summary>
    /// Stores the master volume and applies it to AudioListener straight away.
    /// </summary>
    public void SetVolume(float val){
	PlayerPrefs.SetFloat("Volume",val);
	AudioListener.volume = volume_slider.value;
    }
    /// <summary>
    /// Only stores the value; nothing in this class applies it to an audio source.
    /// </summary>
    public void SetMusicVolume(float val){
        PlayerPrefs.SetFloat("MusicVolume", val);
    }

    public void SetSensitivity(float val){
	PlayerPrefs.SetFloat("Sensitivity",val);
    }
    /// <summary>
    /// Slots 0 and 1 are black and white. The loops add 4 saturation steps × 4 value steps × 15 hue
    /// steps = 240 more, which exactly fills the 242 slots: index = 2 + (t-1)·60 + (p-1)·15 + v,
    /// with a highest index of 241. Each ColorHSV call passes equal minimum and maximum values, so
    /// the result does not vary. For example, t=1, p=1, v=0 gives hue 0, saturation 0.8 and value
    /// 0.8 at index 2.
    /// </summary>
    void GenerateColors(){
        colors = new Color[242];
        colors_gloss = new Color[colors.Length];

        colors[0] = Color.black;
        colors[1] = Color.white;

        colors_gloss[0] = Color.black;
        colors_gloss[1] = Color.black;
         int current = 2;
         bool gl=true;
        for (int t = 1; t < 5; t++)
        {
            for (int p = 1; p < 5; p++)
            {
                for (int v = 0; v < 15; v++)
                {
                    colors[current] = UnityEngine.Random.ColorHSV(v / 15f, v / 15f, 1 - t / 5f, 1 - t / 5f, 1 - p / 5f, 1 - p / 5f);
                    // gl starts true at index 2 and flips on every step. Even indices get a fully
                    // saturated gloss color at the mirrored hue 1 - v/15, and odd indices get
                    // black.
                    if (gl)
                    {
                        colors_gloss[current] = UnityEngine.Random.ColorHSV(1 - v / 15f, 1 - v / 15f, 1, 1, 1, 1);
                    }
                    else
                    {
                        colors_gloss[current] = Color.black;
                    }

                    gl = !gl;
                    current++;
                }
            }
        }
    }

    /// <summary>
    /// Each child of DayBonusMenu is one day slot, with a "button" child whose first child holds a
    /// Text. For num = 2: slots 0 and 1 read CLAIMED and are disabled, slot 2 reads CLAIM NOW and
    /// is highlighted and clickable, and slot 3 reads WAITING. If num is past the last child, every
    /// slot shows CLAIMED.
    /// </summary>
    void SetDayBonus(int num)
    {
        DayBonusMenu.SetActive(true);
        for (int i = 0; i < DayBonusMenu.transform.childCount; i++)
        {
            if (i == num)
            {
                DayBonusMenu.transform.GetChild(i).Find("button").GetChild(0).GetComponent<Text>().text = "CLAIM NOW";
                DayBonusMenu.transform.GetChild(i).Find("button").GetComponent<Image>().color = highligted_color;
                DayBonusMenu.transform.GetChild(i).Find("button").GetComponent<Button>().enabled = true;
            }
            else
            {
                DayBonusMenu.transform.GetChild(i).Find("button").GetComponent<Image>().color = disabled_color;
                DayBonusMenu.transform.GetChild(i).Find("button").GetComponent<Button>().enabled = false;
                if(i > num)
                {
                    DayBonusMenu.transform.GetChild(i).Find("button").GetChild(0).GetComponent<Text>().text = "WAITING..";
                }
                else
                {
                    DayBonusMenu.transform.GetChild(i).Find("button").GetChild(0).GetComponent<Text>().text = "CLAIMED";
                }
            }
        }
    }

    /// <summary>
    /// amount is supplied by the button's click event. The cash is added before the slot advances.
    /// </summary>
    public void ClaimDayBonus(int amount)
    {
        PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + amount);

        // LastBonus cycles 0→1→2→3→0, so four daily slots repeat in turn.
        if (PlayerPrefs.GetInt("LastBonus") < 3)
        {
            PlayerPrefs.SetInt("LastBonus", PlayerPrefs.GetInt("LastBonus") + 1);
        }
        else
        {
            PlayerPrefs.SetInt("LastBonus", 0);
        }

        // Saving today's date stops Start from reopening the panel until the date string changes.
        PlayerPrefs.SetString("LastDay", date_now);
        ResetStats();
        DayBonusMenu.SetActive(false);
    }

    /// <summary>
    /// Waits 0.2 s while the tint fades in, swaps the car behind it, then waits another 0.2 s
    /// before the fade-out starts.
    /// </summary>
    IEnumerator SpawnCar(int id){
        tint_active = true;
        yield return new WaitForSeconds(0.2f);
        if(car != null){
            Destroy(car.gameObject);
        }
        car = Instantiate(cars[id],Spawn.transform.position,Spawn.transform.rotation).GetComponent<Car>();
        // The spawned car is only displayed here, so driving is turned off.
        car.Driveble = false;
        // Suspension values are stored per car name, so each car reloads its own sliders.
        camber_slider.value = PlayerPrefs.GetFloat(car.name+"Camber");
        drop_slider.value = PlayerPrefs.GetFloat(car.name+"Drop");
        radius_slider.value = PlayerPrefs.GetFloat(car.name+"Radius");
        ResetStats();
        // In tuning mode the price shown depends on the new car's Price fields. This is why
        // NextPart and PrevPart skip ResetPrice for "Car" and leave it to this point, after the
        // swap.
        if(TuningMode){
            ResetPrice();
        }
        yield return new WaitForSeconds(0.2f);
        tint_active = false;
    }
    void FixedUpdate(){
        
        if (tint_active)
        {
            // Lerp with a fixed fraction per tick gives exponential easing: the tint closes 30% of
            // the remaining gap per tick when rising and 20% when falling.
            Tint.color = new Color(Tint.color.r, Tint.color.g, Tint.color.b, Mathf.Lerp(Tint.color.a, 1, 0.3f));
            Tint.raycastTarget = true;
        }
        else
        {
            Tint.color = new Color(Tint.color.r, Tint.color.g, Tint.color.b, Mathf.Lerp(Tint.color.a, 0, 0.2f));
            Tint.raycastTarget = false;
        }

     // Drag only turns the view in the main menu or selection mode. In other modes the deltas
     // decay to zero.
     if (MainMenuMode || SelectionMode)
        {
            // Only the Windows editor mouse and Android touch are handled. On other platforms
            // neither branch runs, so move_x and move_y keep their last values.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (!Input.GetMouseButton(0))
                {
                    move_x = Mathf.Lerp(move_x, 0, 0.1f);
                    move_y = Mathf.Lerp(move_y, 0, 0.1f);
                }
                else
                {
                    // The mouse axis is scaled by 4 and the touch delta, in pixels, by 0.15. The Y
                    // values are negated so that vertical drag tilts against the raw axis. The
                    // first drag hides the finger hint.
                    move_x = Mathf.Lerp(move_x, Input.GetAxis("Mouse X") * 4, 0.3f);
                    move_y = Mathf.Lerp(move_y, -Input.GetAxis("Mouse Y") * 4, 0.3f);
                    if (finger.gameObject.activeSelf)
                    {
                        finger.gameObject.SetActive(false);
                    }
                }
            }
            if (Application.platform == RuntimePlatform.Android)
            {



                if (Input.touchCount == 0)
                {
                    move_x = Mathf.Lerp(move_x, 0, 0.1f);
                    move_y = Mathf.Lerp(move_y, 0, 0.1f);
                }
                else
                {
                    move_x = Mathf.Lerp(move_x, Input.GetTouch(0).deltaPosition.x * 0.15f, 0.3f);
                    move_y = Mathf.Lerp(move_y, -Input.GetTouch(0).deltaPosition.y * 0.15f, 0.3f);
                    if (finger.gameObject.activeSelf)
                    {
                        finger.gameObject.SetActive(false);
                    }
                }

            }
        }
        else
        {
            move_x = Mathf.Lerp(move_x, 0, 0.1f);
            move_y = Mathf.Lerp(move_y, 0, 0.1f);
        }

        // Pitch is clamped to between 1 and 32 degrees; for example, 31 plus a move_y of 2 stops
        // at 32. Yaw is not bounded, so the pivot can spin all the way round.
        CAM.rotation = Quaternion.Euler(Mathf.Clamp(CAM.eulerAngles.x + move_y, 1, 32), CAM.eulerAngles.y + move_x, CAM.eulerAngles.z);
        // The camera closes 10% of the distance and rotation gap to CamTarget every tick.
        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position,CamTarget.position,0.1f);
        Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation,CamTarget.rotation,0.1f);

	   if(MainMenuMode){
            MainMenuGroup.alpha = Mathf.Lerp(MainMenuGroup.alpha,1,0.1f);
            MainMenuGroup.gameObject.SetActive(true);
            // PingPong(Time.time * 4, 1) runs 0→1→0 every 0.5 s, so the button's target height
            // swings between 34 and 49. The glow's alpha swings between 0 and 0.5.
            float val = Mathf.PingPong(Time.time * 4, 1);
            selectionbutton.anchoredPosition = new Vector2(selectionbutton.anchoredPosition.x, Mathf.Lerp(selectionbutton.anchoredPosition.y, 34 + val * 15, 0.15f));
            Selection_Glow.color = new Color(Selection_Glow.color.r, Selection_Glow.color.g, Selection_Glow.color.b, Mathf.PingPong(Time.time * 2, 0.5f)); 
            if (finger.gameObject.activeSelf)
            {
                // PingPong(Time.time * 2.2, 2) runs between 0 and 2, so 1 minus it runs between 1
                // and -1, and the finger sweeps from x = 100 to x = -100.
                finger.anchoredPosition = new Vector2((1-Mathf.PingPong(Time.time * 2.2f, 2)) * 100,0);
            }
            

        }
        else{
            MainMenuGroup.alpha = Mathf.Lerp(MainMenuGroup.alpha,0,0.25f);
            // Lerp toward 0 never reaches 0 exactly, so a hidden group is switched off once its
            // alpha drops below 0.01. Until then it stays active so the fade can be seen.
            if(MainMenuGroup.alpha <= 0.01f){
                MainMenuGroup.gameObject.SetActive(false);
            }else{
                MainMenuGroup.gameObject.SetActive(true);
            }
        }
         if(SettingsMode){
            SettingsGroup.alpha = Mathf.Lerp(SettingsGroup.alpha,1,0.1f);
            SettingsGroup.gameObject.SetActive(true);
        }
        else{
            SettingsGroup.alpha = Mathf.Lerp(SettingsGroup.alpha,0,0.25f);
            if(SettingsGroup.alpha <= 0.01f){
                SettingsGroup.gameObject.SetActive(false);
            }else{
                SettingsGroup.gameObject.SetActive(true);
            }
        }
        if(SelectionMode){
            for(int i =0; i < targets.Length; i++){
                if(targets[i].gameObject.activeInHierarchy){
                    // WorldToScreenPoint returns pixels; the z depth is dropped in the Vector2
                    // conversion and the result is scaled by scale_factor.
                    Vector2 pos = Camera.main.WorldToScreenPoint(targets[i].position);
                    screen_points[i].position = pos * scale_factor;
                    screen_points[i].GetChild(0).GetComponent<Text>().text = targets[i].name;

                    // The size is 1 / (1.1 × distance from the target to a point 3.2 units in
                    // front of the camera), clamped to between 0.3 and 1.5. For example, a
                    // distance of 1 gives about 0.91.
                    float size = Mathf.Clamp(1 / (Vector3.Distance(targets[i].position, Camera.main.transform.position + Camera.main.transform.forward * 3.2f) * 1.1f), 0.3f, 1.5f);

                    screen_points[i].localScale = new Vector3(size, size, size);

                    // The label's alpha reuses size, so distant targets fade; values above 1 just
                    // display as opaque.
                    screen_points[i].transform.GetChild(0).GetComponent<Text>().color = new Color(1,1,1,size);

                }else{
                    // Labels for inactive targets are moved off screen instead of being switched
                    // off.
                    screen_points[i].position = new Vector2(-200,-200);
                }
            }
            Race_Glow.color = new Color(Race_Glow.color.r, Race_Glow.color.g, Race_Glow.color.b, Mathf.PingPong(Time.time * 2, 0.5f));
            SelectionModeGroup.alpha = Mathf.Lerp(SelectionModeGroup.alpha,1,0.1f);
            SelectionModeGroup.gameObject.SetActive(true);
        }else{
            SelectionModeGroup.alpha = Mathf.Lerp(SelectionModeGroup.alpha,0,0.25f);
            if(SelectionModeGroup.alpha <= 0.01f){
                SelectionModeGroup.gameObject.SetActive(false);
            }else{
                SelectionModeGroup.gameObject.SetActive(true);
            }
        }

        if(TuningMode){
            TuningGroup.alpha = Mathf.Lerp(TuningGroup.alpha,1,0.1f);
            TuningGroup.gameObject.SetActive(true);
        }
        else{
            TuningGroup.alpha = Mathf.Lerp(TuningGroup.alpha,0,0.1f);
            if(TuningGroup.alpha <= 0.01f){
                TuningGroup.gameObject.SetActive(false);
            }else{
                TuningGroup.gameObject.SetActive(true);
            }
        }
        // Submenus are switched on and off directly, without a fade.
        TracksMenu.SetActive(TracksMode);
        EngineMenu.SetActive(EngineMode);
        SuspensionMenu.SetActive(SuspensionMode);
        Console.SetActive(ConsoleMode);
        IAP_Gold_Menu.SetActive(IAP_Gold_Mode);
    }

    public void Open_Gold_IAP()
    {
        MainMenuMode = false;
        IAP_Gold_Mode = true;
        Click_Simple.Play();
    }
    /// <summary>
    /// GoCosole, GoSelection, GoSettings and Open_Gold_IAP each leave the main menu for one mode
    /// and play the click sound; FixedUpdate handles the visuals.
    /// </summary>
    public void GoCosole(){
        MainMenuMode = false;
        ConsoleMode = true;
        Click_Simple.Play();
    }
    public void Console_SetCode(string c){
        code = c;
    }
    /// <summary>
    /// Each time the entered text equals cash_code, 100000 cash is added and the display is
    /// refreshed; any other text plays the error sound.
    /// </summary>
    public void Console_Ok(){
        if(code == cash_code){
            PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash") + 100000);
            ResetStats();
            Click_Buy.Play();
        }else{
            Click_Error.Play();
        }
    }
    public void GoSelection(){
        CamTarget = CamTargets[0];
        MainMenuMode = false;
        SelectionMode = true;
        Click_Simple.Play();
    }
     public void GoSettings(){
       
        MainMenuMode = false;
        SettingsMode = true;
        Click_Simple.Play();
    }
    /// <summary>
    /// index comes from the part buttons. An index past CamTargets only resets to the default view
    /// and leaves the modes unchanged.
    /// </summary>
    public void SelectPart(int index){
        if(index < CamTargets.Length){
            SelectionMode = false;
            TuningMode = true;
            CamTarget = CamTargets[index];
            CurrentPartName = CamTargets[index].name;
            CurrentPartIndex = index;
            // Starting at -1 lets NextPart, called below, move to option 0 and preview it without
            // pushing a color into the paint history.
            CurrentIndex = -1;


            curent_part_index = index;



            if (CurrentPartName == "Paint")
            {
                LoadRecentBodyColors();
                body = true;
                paint_menu.SetActive(true);
            }
            else{
                // The gold price is hidden until ResetPrice, called through NextPart, decides
                // whether to show it again.
                price_gold_text.transform.parent.gameObject.SetActive(false);
                paint_menu.SetActive(false);
            }

            NextPart();
        }else{
            CamTarget = CamTargets[0];
            CurrentPartName= string.Empty;
            CurrentPartIndex = 0;
        }
    }
    /// <summary>
    /// Shifts the body color history: slot 0 becomes current_color and the old slots 0 and 1 move
    /// to 1 and 2, so history A, B, C with current X becomes X, A, B. Because NextPart and PrevPart
    /// call this before changing the index, it records the color being left behind.
    /// </summary>
    public void ResetRecentBodyColors()
    {
      for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                recent_colors[i] = new Color(PlayerPrefs.GetFloat("RecentBodyColorR" + (i-1)), PlayerPrefs.GetFloat("RecentBodyColorG" + (i - 1)), PlayerPrefs.GetFloat("RecentBodyColorB" + (i - 1)));
                recent_colors_gloss[i] = new Color(PlayerPrefs.GetFloat("RecentBodyColorGlossR" + (i - 1)), PlayerPrefs.GetFloat("RecentBodyColorGlossG" + (i - 1)), PlayerPrefs.GetFloat("RecentBodyColorGlossB" + (i - 1)));
            }
            else{
                recent_colors[i] = current_color;
                recent_colors_gloss[i] = current_color_gloss;
            }
        }
        // All three slots are written back, then reloaded so the swatches match.
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetFloat("RecentBodyColorR" + i, recent_colors[i].r);
            PlayerPrefs.SetFloat("RecentBodyColorG" + i, recent_colors[i].g);
            PlayerPrefs.SetFloat("RecentBodyColorB" + i, recent_colors[i].b);

            PlayerPrefs.SetFloat("RecentBodyColorGlossR" + i, recent_colors_gloss[i].r);
            PlayerPrefs.SetFloat("RecentBodyColorGlossG" + i, recent_colors_gloss[i].g);
            PlayerPrefs.SetFloat("RecentBodyColorGlossB" + i, recent_colors_gloss[i].b);
        }

        LoadRecentBodyColors();
    }

    /// <summary>
    /// The same shift as the body version, using the rim keys, with no gloss color.
    /// </summary>
    public void ResetRecentRimsColors()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                recent_colors[i] = new Color(PlayerPrefs.GetFloat("RecentRimsColorR" + (i - 1)), PlayerPrefs.GetFloat("RecentRimsColorG" + (i - 1)), PlayerPrefs.GetFloat("RecentRimsColorB" + (i - 1)));
            }
            else
            {
                recent_colors[i] = current_color;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetFloat("RecentRimsColorR" + i, recent_colors[i].r);
            PlayerPrefs.SetFloat("RecentRimsColorG" + i, recent_colors[i].g);
            PlayerPrefs.SetFloat("RecentRimsColorB" + i, recent_colors[i].b);
        }

        LoadRecentRimsColors();
    }

    public void LoadRecentBodyColors()
    {
        // Fresh arrays on every load. Keys that were never saved read as 0, so empty slots show
        // black.
        recent_colors = new Color[3];
        recent_colors_gloss = new Color[3];
        for (int i = 0; i < recent_colors.Length; i++)
        {
            recent_colors[i] = new Color(PlayerPrefs.GetFloat("RecentBodyColorR" + i), PlayerPrefs.GetFloat("RecentBodyColorG" + i), PlayerPrefs.GetFloat("RecentBodyColorB" + i));
            recent_colors_gloss[i] = new Color(PlayerPrefs.GetFloat("RecentBodyColorGlossR" + i), PlayerPrefs.GetFloat("RecentBodyColorGlossG" + i), PlayerPrefs.GetFloat("RecentBodyColorGlossB" + i));

            // Unity's Color division also divides alpha, so swatches appear darker and slightly
            // transparent (alpha about 0.77).
            paint_menu.transform.Find("RecentColors").GetChild(i).GetComponent<Image>().color = recent_colors[i] / 1.3f;
        }
    }

    public void LoadRecentRimsColors()
    {
        recent_colors = new Color[3];
        recent_colors_gloss = new Color[3];
        for (int i = 0; i < recent_colors.Length; i++)
        {
            recent_colors[i] = new Color(PlayerPrefs.GetFloat("RecentRimsColorR" + i), PlayerPrefs.GetFloat("RecentRimsColorG" + i), PlayerPrefs.GetFloat("RecentRimsColorB" + i));
            // Rims have no gloss; black keeps recent_colors_gloss in step with recent_colors for
            // LoadFromRecentColor.
            recent_colors_gloss[i] = Color.black;
            paint_menu.transform.Find("RecentColors").GetChild(i).GetComponent<Image>().color = recent_colors[i] / 1.3f;
        }
    }

    /// <summary>
    /// num is a swatch index from 0 to 2. The color is saved to the car straight away at no cost;
    /// GoBack then reapplies the saved keys, so the car keeps this color.
    /// </summary>
    public void LoadFromRecentColor(int num)
    {
        current_color = recent_colors[num];
        current_color_gloss = recent_colors_gloss[num];

        if (body)
        {
            PlayerPrefs.SetFloat(car.name + "BodyColorR", current_color.r);
            PlayerPrefs.SetFloat(car.name + "BodyColorG", current_color.g);
            PlayerPrefs.SetFloat(car.name + "BodyColorB", current_color.b);
            PlayerPrefs.SetFloat(car.name + "BodyColorGlossR", current_color_gloss.r);
            PlayerPrefs.SetFloat(car.name + "BodyColorGlossG", current_color_gloss.g);
            PlayerPrefs.SetFloat(car.name + "BodyColorGlossB", current_color_gloss.b);
        }
        else
        {
            PlayerPrefs.SetFloat(car.name + "RimsColorR", current_color.r);
            PlayerPrefs.SetFloat(car.name + "RimsColorG", current_color.g);
            PlayerPrefs.SetFloat(car.name + "RimsColorB", current_color.b);
        }

        Click_Buy.Play();
        GoBack();
    }

    public void NextPart(){
        // The upper bound colors.Length - 1 stops the last step at index 241.
        if(CurrentPartName == "Paint" && CurrentIndex < colors.Length-1){


            // Skipped on entry, when CurrentIndex is -1, so opening the paint menu does not add to
            // the history.
            if (CurrentIndex> -1)
            {
                if (body)
                {
                    ResetRecentBodyColors();
                }
                else
                {
                    ResetRecentRimsColors();
                }
            }

            CurrentIndex ++;

            current_color = colors[CurrentIndex];
            current_color_gloss = colors_gloss[CurrentIndex];

            if (body)
            {
                car.SetBodyColor(current_color, current_color_gloss);
            }
            else
            {
                car.SetRimsColor(current_color);
            }
        }
        // Each part branch stops at its own upper bound; pressing Next at the end only plays the
        // click.
        if(CurrentPartName == "Car" && CurrentIndex < cars.Length-1){
            CurrentIndex ++;
            StartCoroutine(SpawnCar(CurrentIndex));
        }
        // The highest wheel index reached is childCount - 2 of rim_asset.
        if(CurrentPartName == "Wheel" && CurrentIndex < car.rim_asset.transform.childCount -2){
            CurrentIndex ++;
            car.SetRim(CurrentIndex);
        }
        if(CurrentPartName == "FrontBumper" && CurrentIndex < car.FrontBumpers.childCount -1){
            CurrentIndex ++;
            car.SetFrontBumper(CurrentIndex);
        }
        if(CurrentPartName == "RearBumper" && CurrentIndex < car.RearBumpers.childCount -1){
            CurrentIndex ++;
            car.SetRearBumper(CurrentIndex);
        }
        if(CurrentPartName == "SideSkirts" && CurrentIndex < car.SideSkirts.childCount -1){
            CurrentIndex ++;
            car.SetSideSkirts(CurrentIndex);
        }
        if(CurrentPartName == "Wing" && CurrentIndex < car.Wings.childCount -1){
            CurrentIndex ++;
            car.SetWing(CurrentIndex);
        }
        if(CurrentPartName == "Exhaust" && CurrentIndex < car.Exhaust.childCount -1){
            CurrentIndex ++;
            car.SetExhaust(CurrentIndex);
        }
        // This bound lets the index reach liveries.Length itself.
        if(CurrentPartName == "Vinyls" && CurrentIndex < car.liveries.Length){
            CurrentIndex ++;
            car.SetDecal(CurrentIndex);

        }
         // Car prices are refreshed inside SpawnCar once the new car exists, so they are skipped
         // here.
         if(CurrentPartName != "Car")
        {
            ResetPrice();
        }
        Click_Simple.Play();
    }

    public void PrevPart(){
        // Every branch stops at 0, so Prev never goes back to -1.
        if (CurrentPartName == "Paint" && CurrentIndex > 0)
        {

            if (CurrentIndex > -1)
            {
                if (body)
                {
                    ResetRecentBodyColors();
                }
                else
                {
                    ResetRecentRimsColors();
                }
            }

            CurrentIndex--;

            current_color = colors[CurrentIndex];
            current_color_gloss = colors_gloss[CurrentIndex];

            if (body)
            {
                car.SetBodyColor(current_color, current_color_gloss);
            }
            else
            {
                car.SetRimsColor(current_color);
            }
        }
        if (CurrentPartName == "Car" && CurrentIndex > 0)
        {
            CurrentIndex--;
            StartCoroutine(SpawnCar(CurrentIndex));
        }
        if (CurrentPartName == "Wheel" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetRim(CurrentIndex);
        }
        if (CurrentPartName == "FrontBumper" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetFrontBumper(CurrentIndex);
        }
        if (CurrentPartName == "RearBumper" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetRearBumper(CurrentIndex);
        }
        if (CurrentPartName == "SideSkirts" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetSideSkirts(CurrentIndex);
        }
        if (CurrentPartName == "Wing" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetWing(CurrentIndex);
        }
        if (CurrentPartName == "Exhaust" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetExhaust(CurrentIndex);
        }
        if (CurrentPartName == "Vinyls" && CurrentIndex > 0)
        {
            CurrentIndex--;
            car.SetDecal(CurrentIndex);
        }
        if (CurrentPartName != "Car")
        {
            ResetPrice();
        }
        Click_Simple.Play();
    }
    /// <summary>
    /// Reapplies both saved colors so that a rim preview does not linger, then restarts browsing at
    /// index -1 so NextPart previews colors[0].
    /// </summary>
    public void SetBodyPaint()
    {
        body = true;
        CurrentIndex = -1;
        car.SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name + "BodyColorR"), PlayerPrefs.GetFloat(car.name + "BodyColorG"), PlayerPrefs.GetFloat(car.name + "BodyColorB")), new Color(PlayerPrefs.GetFloat(car.name + "BodyColorGlossR"), PlayerPrefs.GetFloat(car.name + "BodyColorGlossG"), PlayerPrefs.GetFloat(car.name + "BodyColorGlossB")));
        car.SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name + "RimsColorR"), PlayerPrefs.GetFloat(car.name + "RimsColorG"), PlayerPrefs.GetFloat(car.name + "RimsColorB")));
        LoadRecentBodyColors();
         NextPart();
    }

    /// <summary>
    /// Mirrors SetBodyPaint for rims, loading the rim history instead.
    /// </summary>
    public void SetWheelsPaint()
    {
        body = false;
        CurrentIndex = -1;
        car.SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name + "BodyColorR"), PlayerPrefs.GetFloat(car.name + "BodyColorG"), PlayerPrefs.GetFloat(car.name + "BodyColorB")), new Color(PlayerPrefs.GetFloat(car.name + "BodyColorGlossR"), PlayerPrefs.GetFloat(car.name + "BodyColorGlossG"), PlayerPrefs.GetFloat(car.name + "BodyColorGlossB")));
        car.SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name + "RimsColorR"), PlayerPrefs.GetFloat(car.name + "RimsColorG"), PlayerPrefs.GetFloat(car.name + "RimsColorB")));
        LoadRecentRimsColors();
        NextPart();
    }

    /// <summary>
    /// For ordinary parts, index 0 (stock) and indices already marked owned are equipped for free.
    /// Any other index costs price, as last set by ResetPrice, and sets an owned flag under car
    /// name + part name + index, for example car name + "Wing" + "3".
    /// </summary>
    public void InstallPart(){
        if(CurrentPartName != "Car" && CurrentPartName != "Paint"){
            if (CurrentIndex > 0 && PlayerPrefs.GetInt(car.name + CurrentPartName + CurrentIndex) != 1)
            {
                    if (PlayerPrefs.GetInt("Cash") >= price){
                        // The equipped index is stored under car name + part name, which GoBack
                        // reads to reapply the part.
                        PlayerPrefs.SetInt(car.name + CurrentPartName, CurrentIndex);
                        PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")-price);
                        PlayerPrefs.SetInt(car.name + CurrentPartName + CurrentIndex, 1);
                        Click_Buy.Play();
                        ResetStats();
                    GoBack();
                    }else{
                        Click_Error.Play();
                    }
            }
            else
            {
                Click_Buy.Play();
                PlayerPrefs.SetInt(car.name + CurrentPartName, CurrentIndex);
                ResetStats();
                GoBack();

            }
        }
        // A car's owned flag is stored under its own name, and the chosen index under "Car", which
        // Start spawns.
        if(CurrentPartName == "Car"){
            if (PlayerPrefs.GetInt(car.name) != 1){
                if (PlayerPrefs.GetInt("Cash") >= price)
                {
                    PlayerPrefs.SetInt("Car", CurrentIndex);
                    PlayerPrefs.SetInt(car.name, 1);
                    PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash")-price);
                    Click_Buy.Play();
                    ResetStats();
                    GoBack();
                }
                else
                {
                    Click_Error.Play();
                }
            }
            else
            {
                Click_Buy.Play();
                PlayerPrefs.SetInt("Car", CurrentIndex);
                ResetStats();
                GoBack();
            }
        }
        // Paint is free: the browsed palette entry is saved and the color that was showing is
        // pushed into the history.
        if(CurrentPartName == "Paint"){
            if (body)
            {
                PlayerPrefs.SetFloat(car.name + "BodyColorR", colors[CurrentIndex].r);
                PlayerPrefs.SetFloat(car.name + "BodyColorG", colors[CurrentIndex].g);
                PlayerPrefs.SetFloat(car.name + "BodyColorB", colors[CurrentIndex].b);
                PlayerPrefs.SetFloat(car.name + "BodyColorGlossR", colors_gloss[CurrentIndex].r);
                PlayerPrefs.SetFloat(car.name + "BodyColorGlossG", colors_gloss[CurrentIndex].g);
                PlayerPrefs.SetFloat(car.name + "BodyColorGlossB", colors_gloss[CurrentIndex].b);
            }
            else
            {
                PlayerPrefs.SetFloat(car.name + "RimsColorR", colors[CurrentIndex].r);
                PlayerPrefs.SetFloat(car.name + "RimsColorG", colors[CurrentIndex].g);
                PlayerPrefs.SetFloat(car.name + "RimsColorB", colors[CurrentIndex].b);
           }
            if (body)
            {
                ResetRecentBodyColors();
            }
                else
                {
                    ResetRecentRimsColors();
                }
            Click_Buy.Play();
            GoBack();
        }
    }

    /// <summary>
    /// Works like InstallPart but spends price_gold from ObscuredPrefs. Every part name other than
    /// "Car", Paint included, takes the first branch.
    /// </summary>
    public void InstallPartGOLD()
    {
        if (CurrentPartName != "Car")
        {
            if (CurrentIndex > 0 && PlayerPrefs.GetInt(car.name + CurrentPartName + CurrentIndex) != 1)
            {
                if (ObscuredPrefs.GetInt("Gold") >= price_gold)
                {
                    PlayerPrefs.SetInt(car.name + CurrentPartName, CurrentIndex);
                    ObscuredPrefs.SetInt("Gold", ObscuredPrefs.GetInt("Gold") - price_gold);
                    PlayerPrefs.SetInt(car.name + CurrentPartName + CurrentIndex, 1);
                    Click_Buy.Play();
                    ResetStats();
                    GoBack();
                }
                else
                {
                    Click_Error.Play();
                }
            }
            else
            {
                Click_Buy.Play();
                PlayerPrefs.SetInt(car.name + CurrentPartName, CurrentIndex);
                ResetStats();
                GoBack();

            }
        }
        else
        {
            if (PlayerPrefs.GetInt(car.name) != 1)
            {
                if (ObscuredPrefs.GetInt("Gold") >= price_gold)
                {
                    PlayerPrefs.SetInt("Car", CurrentIndex);
                    PlayerPrefs.SetInt(car.name, 1);
                    ObscuredPrefs.SetInt("Gold", ObscuredPrefs.GetInt("Gold") - price_gold);
                    Click_Buy.Play();
                    ResetStats();
                    GoBack();
                }
                else
                {
                    Click_Error.Play();
                }
            }
            else
            {
                Click_Buy.Play();
                PlayerPrefs.SetInt("Car", CurrentIndex);
                ResetStats();
                GoBack();
            }
        }
    }

    public void ResetPrice(){
        if(CurrentPartName != "Car" && CurrentPartName != "Paint"){
		
	        // The price grows by half the base price per option index, and the int cast truncates.
	        // For example, a base of 1000 at index 3 gives 1000 × 2.5 = 2500. The gold price is
	        // flat per part.
	        price = (int)(part_prices[curent_part_index]* (1f+CurrentIndex/2f));
            price_gold = part_prices_gold[curent_part_index];

            // Index 0 is the stock part and is always labelled STOCK, with no gold button.
            if (CurrentIndex > 0)
            {
                if (PlayerPrefs.GetInt(car.name + CurrentPartName + CurrentIndex) != 1)
                {
                    price_text.text = price.ToString("F0") + " CR";
                    price_gold_text.text = price_gold.ToString("F0") + " GLD";
                    price_gold_text.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    price_text.text = "OWNED";
                    price_gold_text.transform.parent.gameObject.SetActive(false);
                }
            }else{
                price_text.text = "STOCK";
                price_gold_text.transform.parent.gameObject.SetActive(false);
            }
        }else{
            if (CurrentPartName == "Car")
            {
                price = car.Price;
                price_gold = car.Price_Gold;
                // Car index 0 is always labelled OWNED, whatever its flag says.
                if (CurrentIndex > 0)
                {
                    if (PlayerPrefs.GetInt(car.name) != 1)
                    {
                        price_text.text = price.ToString("F0") + " CR";
                        price_gold_text.text = price_gold.ToString("F0") + " GLD";
                        price_gold_text.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        price_text.text = "OWNED";
                        price_gold_text.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    price_text.text = "OWNED";
                    price_gold_text.transform.parent.gameObject.SetActive(false);
                }
            }
            if(CurrentPartName == "Paint"){
                // For paint, only the palette index is shown; paint is never charged for.
                price_text.text = "Color: " + CurrentIndex;
                price_gold_text.transform.parent.gameObject.SetActive(false);
            }
        }
    }
    public void ResetStats(){
        if(car != null){
            // Unity appends "(Clone)", seven characters, to the names of instantiated objects, so
            // trimming seven characters leaves the prefab's name.
            car_name.text = car.name.Substring(0,car.name.Length - 7);
        }
        golds = ObscuredPrefs.GetInt("Gold");
        cash_text.text = PlayerPrefs.GetInt("Cash").ToString("F0") + " CR";
        gold_text.text = golds.ToString("F0") + " GLD";
    }

    /// <summary>
    /// Starting at -1 lets NextTrack show track 0 on entry.
    /// </summary>
    public void GoTracks(){
        MainMenuMode = false;
        SelectionMode = false;
        TracksMode = true;
        current_track = -1;
        NextTrack();
    }

    public void NextTrack(){
        // tracks_price and tracks_icon are parallel arrays; a sprite's name is also the scene name
        // passed to GoTrack.
        if(current_track < tracks_icon.Length-1){
            current_track ++;

            // Unbought tracks show their price and a BUY label; owned ones show their name and
            // RACE. Tracks 0 and 1 are unlocked on first run.
            if(PlayerPrefs.GetInt("Track" + current_track) != 1){
                track_price.text = tracks_price[current_track].ToString("F0")+ " CR";
                go_track_text.text = "BUY";
            }else{
                track_price.text = tracks_icon[current_track].name;
                 go_track_text.text = "RACE";
            }
            current_track_icon.sprite = tracks_icon[current_track];
        }
        Click_Simple.Play();
    }

    public void PrevTrack(){
            if(current_track > 0){
            current_track --;
             if(PlayerPrefs.GetInt("Track" + current_track) != 1){
                track_price.text = tracks_price[current_track].ToString("F0")+ " CR";
                go_track_text.text = "BUY";
            }else{
                track_price.text = tracks_icon[current_track].name;
                go_track_text.text = "RACE";
            }
            current_track_icon.sprite = tracks_icon[current_track];
        }
         Click_Simple.Play();
    }
    /// <summary>
    /// Buying a track deducts its price, marks it owned and loads it at once; an owned track just
    /// loads.
    /// </summary>
    public void SelectTrack(){
        if(PlayerPrefs.GetInt("Track" + current_track) != 1){
                if(PlayerPrefs.GetInt("Cash") >= tracks_price[current_track]){
                    PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash") - tracks_price[current_track]);
                    PlayerPrefs.SetInt("Track" + current_track,1);
                    GoTrack(tracks_icon[current_track].name);
                    Click_Buy.Play();
                }else{
                    Click_Error.Play();
                }
        }else{
            GoTrack(tracks_icon[current_track].name);
        }
    }

    /// <summary>
    /// Works like GoTracks: -1 plus NextEngine previews engine 0.
    /// </summary>
    public void GoEngineMode(){
         SelectionMode = false;
        EngineMode = true;
        current_engine = -1;
        NextEngine();
    }
     public void NextEngine(){
        // The bound comes from engines_icon, so car.EnginePrices, EnginePowers and Engines need at
        // least that many entries.
        if(current_engine < engines_icon.Length-1){
            current_engine ++;

            // Ownership is a per-index flag under car name + "Engine" + index; the equipped engine
            // is stored separately, as a name string under car name + "Engine".
            if(PlayerPrefs.GetInt(car.name + "Engine" + current_engine.ToString()) != 1){
                engine_price.text = car.EnginePrices[current_engine].ToString("F0")+ " CR";
            }else{
                engine_price.text = "OWNED";
            }
            engine_power.text = car.EnginePowers[current_engine].ToString("F0") + " HP";
            engine_name_text.text = car.Engines[current_engine];
            engine_icon.sprite = engines_icon[current_engine];
        }
        Click_Simple.Play();
    }

    public void PrevEngine(){
            if(current_engine > 0){
            current_engine --;
             if(PlayerPrefs.GetInt(car.name + "Engine" + current_engine.ToString()) != 1){
                engine_price.text = car.EnginePrices[current_engine].ToString("F0")+ " CR";
            }else{
                engine_price.text = "OWNED";
            }
            engine_power.text = car.EnginePowers[current_engine].ToString("F0") + " HP";
            engine_name_text.text = car.Engines[current_engine];
            engine_icon.sprite = engines_icon[current_engine];
        }
         Click_Simple.Play();
    }
    /// <summary>
    /// Buying or reselecting stores the engine's name, which GoBack passes to car.SetEngine when
    /// leaving tuning mode.
    /// </summary>
    public void SelectEngine(){
        if(PlayerPrefs.GetInt(car.name + "Engine" + current_engine.ToString()) != 1){
                if(PlayerPrefs.GetInt("Cash") >= car.EnginePrices[current_engine]){
                    PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash") - car.EnginePrices[current_engine]);
                    PlayerPrefs.SetInt(car.name + "Engine" + current_engine.ToString(),1);
                    PlayerPrefs.SetString(car.name + "Engine",car.Engines[current_engine]);
                    Click_Buy.Play();
                    ResetStats();
 			        GoBack();
                }else{
                    Click_Error.Play();
                }
        }else{
	        Click_Buy.Play();
            PlayerPrefs.SetString(car.name + "Engine",car.Engines[current_engine]);
            ResetStats();
      	    GoBack();
        }
    }

    public void GoSuspensionMode()
    {
        SuspensionMode = true;
        MainMenuMode = false;
        Click_Simple.Play();
    }

    /// <summary>
    /// Slider handlers apply each value and save it at once, so GoBack's reload from PlayerPrefs
    /// keeps it.
    /// </summary>
    public void SetCamber(float v)
    {
        car.SetCamber(v);
        PlayerPrefs.SetFloat(car.name + "Camber", v);
    }

    public void SetDrop(float v)
    {
        car.SetDrop(v);
        PlayerPrefs.SetFloat(car.name + "Drop", v);
    }

    public void SetRadius(float v)
    {
        car.SetRadius(v);
        PlayerPrefs.SetFloat(car.name + "Radius", v);
    }

    /// <summary>
    /// The checks run one after another rather than as else-if, and the order matters.
    /// SelectionMode is checked first, so the blocks further down that set SelectionMode back to
    /// true return to selection instead of also falling through to the main menu in the same call.
    /// </summary>
    public void GoBack(){
        if(SelectionMode){
            CamTarget = CamTargets[0];
            MainMenuMode = true;
            SelectionMode = false;
        }

        if (IAP_Gold_Mode)
        {
            MainMenuMode = true;
            IAP_Gold_Mode = false;
        }

        if(SettingsMode){
            
            MainMenuMode = true;
            SettingsMode = false;
        }
        if(ConsoleMode){
            
            MainMenuMode = true;
            ConsoleMode = false;
        }
        if(SuspensionMode)
        {
            // Reapplies the saved suspension values to the car as it leaves the suspension menu.
            car.SetDrop(PlayerPrefs.GetFloat(car.name + "Drop"));
            car.SetCamber(PlayerPrefs.GetFloat(car.name + "Camber"));
            car.SetRadius(PlayerPrefs.GetFloat(car.name + "Radius"));
            MainMenuMode = true;
            SuspensionMode = false;
        }
        if(TracksMode){
            SelectionMode = true;
            TracksMode = false;
        }
        if(EngineMode){
            SelectionMode = true;
            EngineMode = false;
        }
        if(TuningMode){
            //Reset Custom Parts
                car.SetRim(PlayerPrefs.GetInt(car.name + "Wheel"));
                car.SetFrontBumper(PlayerPrefs.GetInt(car.name + "FrontBumper"));
                car.SetRearBumper(PlayerPrefs.GetInt(car.name + "RearBumper"));
                car.SetSideSkirts(PlayerPrefs.GetInt(car.name + "SideSkirts"));
                car.SetWing(PlayerPrefs.GetInt(car.name + "Wing"));
                car.SetExhaust(PlayerPrefs.GetInt(car.name + "Exhaust"));
                car.SetEngine(PlayerPrefs.GetString(car.name + "Engine"));
                car.SetDecal(PlayerPrefs.GetInt(car.name + "Vinyls"));

                //RESET Colors
                car.SetBodyColor(new Color(PlayerPrefs.GetFloat(car.name + "BodyColorR"),PlayerPrefs.GetFloat(car.name+"BodyColorG"),PlayerPrefs.GetFloat(car.name+"BodyColorB")),new Color(PlayerPrefs.GetFloat(car.name + "BodyColorGlossR"),PlayerPrefs.GetFloat(car.name+"BodyColorGlossG"),PlayerPrefs.GetFloat(car.name + "BodyColorGlossB")));
                car.SetRimsColor(new Color(PlayerPrefs.GetFloat(car.name+"RimsColorR"),PlayerPrefs.GetFloat(car.name+"RimsColorG"),PlayerPrefs.GetFloat(car.name+"RimsColorB")));

                TuningMode = false;
                SelectionMode = true;
                // Browsing cars may have spawned a different model, so the saved car is spawned
                // again.
                if(CurrentPartName == "Car"){ 
                    StartCoroutine(SpawnCar(PlayerPrefs.GetInt("Car")));
                }
                CurrentPartName = string.Empty;
                CurrentPartIndex = 0;
                CamTarget = CamTargets[0];
        }

        Click_Simple.Play();
    }
    public void GoTrack(string name){
        Click_Simple.Play();
        // Loads the scene with this name; tracks pass their sprite's name.
        Application.LoadLevel(name);
    }
    public void ChangeSong()
    {
        Click_Simple.Play();
        // Asks the first random_song object found to move to its next track.
        FindObjectOfType<random_song>().NextTrack();
    }

    public void Exit(){
        Click_Simple.Play();
        Application.Quit();
    }

    /// <summary>
    /// Flips each RGB channel and leaves alpha at the constructor default of 1; for example, (0.2,
    /// 0.5, 1) becomes (0.8, 0.5, 0).
    /// </summary>
    Color InvertColor(Color color){
        return new Color(1 - color.r, 1 - color.g, 1 - color.b);
    }
}
