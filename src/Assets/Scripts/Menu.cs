/*
 * Runs the garage menu: a showroom car, a cash balance and three panels (main, car shop, colour
 * picker) are switched by the menumode, carsmode and paintmode flags. Next and Prev buttons move
 * button_index inside the active panel, and FixedUpdate animates whichever child that index points
 * at. Money, owned cars, the selected car and body colours are all kept in PlayerPrefs. Awake
 * builds the colour palette and its buttons before Start reads the save and spawns the selected
 * car.
 */
using UnityEngine;

public class Menu : MonoBehaviour {


	public Transform spawn;
	public GameObject car;
	public GameObject[]cars;
		

	public GameObject target_menu;

	public int button_index;

	public GameObject main_menu;
	public bool menumode;


	public GameObject cars_menu;
	public bool carsmode;
	public UnityEngine.UI.Text carprice;


	public GameObject paint_menu;
	public bool paintmode;
	public Color[] colors;

	public UnityEngine.UI.Text bank;
	public UnityEngine.UI.Text car_name;

	public void ProVerision(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.MivaTra.MuscleDriftSimPro");
	}


	// Use this for initialization
	void Awake () {
		LoadColors ();
	}

	void Start(){
		// The first launch grants 10000 credits once; the NewGame flag stops this from repeating.
		if (PlayerPrefs.GetInt ("NewGame") != 1) {
			PlayerPrefs.SetInt ("Cash", 10000);
			PlayerPrefs.SetInt ("NewGame", 1);
		}

		// Until a car has been bought, the player is sent to the shop, and Back will not leave it.
		if (PlayerPrefs.GetInt ("FirstCar") != 1) {
			GoCarShop (); //se o primeiro carro NÃO foi comprado, ir para a loja
		}


		bank.text = PlayerPrefs.GetInt ("Cash").ToString () + " CR";

		SpawnCar (PlayerPrefs.GetInt ("Car"));
	}



	/// <summary>
	/// Replaces the showroom car with prefab c, which must be a valid index into cars. The spawned
	/// car cannot be driven, and the price tag is shown only for cars not yet owned.
	/// </summary>
	public void SpawnCar(int c){

		if (car != null) {
			Destroy (car);
		}

		car = Instantiate (cars [c], spawn.position, spawn.rotation);
		car.GetComponent<Car> ().Driveble = false;		
		// Instantiate appends "(Clone)", which is 7 characters, so "Coupe(Clone)" becomes "COUPE".
		// The ownership and colour keys use the full clone name.
		car_name.text = car.name.Substring (0, car.name.Length - 7).ToUpper ();

		carprice.text = car.GetComponent<Car> ().Price.ToString () + " CR";




		if (PlayerPrefs.GetInt (car.name) != 1) {		
			carprice.transform.parent.gameObject.SetActive (true);
		
		} else {
			carprice.transform.parent.gameObject.SetActive (false);
		}

	}



	public void GoCity(){
		Application.LoadLevel ("City1");
	}

	public void Exit(){
		Application.Quit ();
	}


	/// <summary>
	/// Each active mode clamps button_index to its own range. In shop mode every step also respawns
	/// the car.
	/// </summary>
	public void NextButton(){

		if (menumode) {

			if (button_index < target_menu.transform.childCount - 1) {
				button_index++;
			}
		}

		if (paintmode) {

			if (button_index < target_menu.transform.Find("colors").childCount - 1) {
				button_index++;
			}
		}

		if (carsmode) {

			if (button_index < cars.Length - 1) {
				button_index++;
				SpawnCar (button_index);
			}
		}		
	}

	public void PrevButton(){

		if (menumode || paintmode) {

			if (button_index > 0) {
				button_index--;
			}
		}

		if (carsmode) {

			if (button_index > 0) {
				button_index--;
				SpawnCar (button_index);
			}
		}

	}



	/// <summary>
	/// Starts browsing at the saved car, which defaults to 0. target_menu is left unchanged because
	/// FixedUpdate only animates it in menu or paint mode.
	/// </summary>
	public void GoCarShop(){
		button_index = PlayerPrefs.GetInt ("Car");
		menumode = false;
		carsmode = true;
	}

	public void GoPaint(){

		button_index = 0;
		target_menu = paint_menu;
		menumode = false;
		paintmode = true;

	}



	/// <summary>
	/// Saves the body colour of the current car as three floats keyed by its instance name. Alpha
	/// is not saved.
	/// </summary>
	public void PaintNow(int c){

		PlayerPrefs.SetFloat (car.name + "BodyColorR", colors [c].r);
		PlayerPrefs.SetFloat (car.name + "BodyColorG", colors [c].g);
		PlayerPrefs.SetFloat (car.name + "BodyColorB", colors [c].b);

	}



	/// <summary>
	/// Clones the first child of "colors" once per palette entry, then destroys that template. Each
	/// icon is drawn at the colour divided by 1.6, so it looks darker than the paint itself.
	/// </summary>
	void LoadColorsIcons(){


		GameObject model = paint_menu.transform.Find("colors").GetChild(0).gameObject;

		for (int i = 0; i < colors.Length; i++) {

			GameObject color = Instantiate (model, model.transform.position, model.transform.rotation);
			color.transform.SetParent (model.transform.parent);
			color.GetComponent<UnityEngine.UI.Image> ().color = new Color (colors [i].r / 1.6f, colors [i].g / 1.6f, colors [i].b / 1.6f, 1);


			// The loop variable is copied so that each listener captures its own index.
			int index = i;
			color.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => PaintNow (index));

			color.SetActive (true);
		}

		Destroy (model);



	}




	/// <summary>
	/// Indices 0 and 1 hold black and white. The triple loop fills the other 125 slots from the end
	/// backwards: x runs from 2 to 126, so it writes indices 126 down to 2. For example (0,0,0)
	/// lands at 126 and (0.8,0.8,0.8) at 2. Components step by 0.2 and stop at 0.8.
	/// </summary>
	void LoadColors(){

		colors = new Color[127];

		colors [0] = Color.black;
		colors [1] = Color.white;

		int x = 2;

		for (int i = 0; i < 5; i++) {

			for (int j = 0; j < 5; j++) {

				for (int k = 0; k < 5; k++) {

					colors [colors.Length + 1 - x] = new Color ((float)i / 5, (float)j / 5, (float)k / 5, 1);
					x++;

				}

			}

		}


		LoadColorsIcons ();
	}



	/// <summary>
	/// An unowned car is bought only if cash covers its price. Otherwise nothing happens and the
	/// shop stays open.
	/// </summary>
	public void SelectCar(){

		if (car != null) {
			
			if (PlayerPrefs.GetInt (car.name) != 1) {		//se o carro NÃO foi comprado


				if (PlayerPrefs.GetInt ("Cash") >= car.GetComponent<Car> ().Price) {	//se tem grana para comprar o carro

					if (PlayerPrefs.GetInt ("FirstCar") != 1) {
						PlayerPrefs.SetInt ("FirstCar", 1);
					}

					PlayerPrefs.SetInt ("Cash", PlayerPrefs.GetInt ("Cash") - car.GetComponent<Car> ().Price);
					PlayerPrefs.SetInt (car.name, 1);
					PlayerPrefs.SetInt ("Car", button_index);
					Back ();
				}
			} else {
				//escolher o carro, pois ele já foi comprado

				PlayerPrefs.SetInt ("Car", button_index);
				Back ();
			}

		}
			
	}


	/// <summary>
	/// After browsing, the saved car is respawned if the last car viewed differs from it.
	/// button_index resets to 0 for the main menu.
	/// </summary>
	public void Back(){


		if (carsmode && PlayerPrefs.GetInt ("FirstCar") == 1) {

			menumode = true;
			carsmode = false;
			target_menu = main_menu;
			if (button_index != PlayerPrefs.GetInt ("Car")) {
				SpawnCar (PlayerPrefs.GetInt ("Car"));
			}
			button_index = 0;

		}



		if (paintmode) {
			
			menumode = true;
			paintmode = false;
			target_menu = main_menu;
			button_index = 0;

		}
					
		bank.text = PlayerPrefs.GetInt ("Cash").ToString () + " CR";
	}


	void FixedUpdate(){
		

		// The panels follow the mode flags every physics step, so changing a flag is enough to
		// switch panels.
		main_menu.SetActive (menumode);

		cars_menu.SetActive (carsmode);

		paint_menu.SetActive (paintmode);




		if (target_menu != null) {


			if (menumode) {
				for (int i = 0; i < target_menu.transform.childCount; i++) {

					if (i == button_index) {
						// CeilToInt lets the growing font reach 37: 20 becomes 21.7 and then 22.
						// Without it, truncation would stall the growth. Shrinking uses the (int)
						// cast instead, so 37 becomes 35.3 and then 35. Only the highlighted
						// entry's button stays enabled.
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().fontSize = Mathf.CeilToInt (Mathf.Lerp (target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().fontSize, 37, .1f));
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().color = new Color (1, 1, 1, 1);
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Button> ().enabled = true;
					} else {
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().fontSize = (int)Mathf.Lerp (target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().fontSize, 20, .1f);
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Text> ().color = new Color (1, 1, 1, .5f);
						target_menu.transform.GetChild (i).GetComponent<UnityEngine.UI.Button> ().enabled = false;
					}
				}


				// Slides the row so the selected entry sits at x = -200 × index.
				target_menu.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Mathf.Lerp (target_menu.GetComponent<RectTransform> ().anchoredPosition.x, button_index * -200, .1f), target_menu.GetComponent<RectTransform> ().anchoredPosition.y);			
			}


			if (paintmode) {
				for (int i = 0; i < target_menu.transform.Find ("colors").childCount; i++) {

					if (i == button_index) {

						float scale = Mathf.Lerp (target_menu.transform.Find ("colors").GetChild (i).localScale.x, 1, .1f);
						target_menu.transform.Find ("colors").GetChild (i).localScale = new Vector3 (scale, scale, scale);
						target_menu.transform.Find ("colors").GetChild (i).GetComponent<UnityEngine.UI.Button> ().enabled = true;

					} else {
						float scale = Mathf.Lerp (target_menu.transform.Find ("colors").GetChild (i).localScale.x, .7f, .1f);
						target_menu.transform.Find ("colors").GetChild (i).localScale = new Vector3 (scale, scale, scale);
						target_menu.transform.Find ("colors").GetChild (i).GetComponent<UnityEngine.UI.Button> ().enabled = false;
					}
				}


				target_menu.transform.Find ("colors").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Mathf.Lerp (target_menu.transform.Find ("colors").GetComponent<RectTransform> ().anchoredPosition.x, button_index * -200, .1f), target_menu.transform.Find ("colors").GetComponent<RectTransform> ().anchoredPosition.y);			

			}


		}


	}



}
