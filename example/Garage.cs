// The older garage menu's scene: Menu on its Canvas with the main, cars and paint menus, the camera and the car prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Garage()
    {
        MainCamera(new Vector3(0, 2, -7));

        var canvas = MenuCanvas();
        var menu = canvas.AddComponent<Menu>();
        var c = canvas.transform;

        menu.spawn = Obj("Spawn", null).transform;
        menu.cars = Cars.Prefabs();
        menu.bank = Label("Bank", c);
        menu.car_name = Label("CarName", c);

        menu.main_menu = Ui("MainMenu", c);
        // Each pair is a button caption and the Menu method its click calls.
        var buttons = new (string, UnityEngine.Events.UnityAction)[] { ("PLAY", menu.GoCity), ("CARS", menu.GoCarShop), ("PAINT", menu.GoPaint), ("PRO VERSION", menu.ProVerision), ("EXIT", menu.Exit) };
        for (int i = 0; i < buttons.Length; i++)
        {
            // Spaces are stripped from the object name, so "PRO VERSION" becomes ButtonPROVERSION
            // while the caption keeps the space.
            var label = Label("Button" + buttons[i].Item1.Replace(" ", ""), menu.main_menu.transform, buttons[i].Item1);
            label.fontSize = 20;
            ((RectTransform)label.transform).anchoredPosition = new Vector2(i * 200, 0);
            label.gameObject.AddComponent<Button>().onClick.AddListener(buttons[i].Item2);
        }
        // The main menu starts as the target, with menumode on.
        menu.target_menu = menu.main_menu;
        menu.menumode = true;

        menu.cars_menu = Panel("CarsMenu", c);
        menu.carprice = Label("CarPrice", Ui("PricePanel", menu.cars_menu.transform).transform);

        menu.paint_menu = Panel("PaintMenu", c);
        // A single colour swatch with a Button, made inactive.
        var model = Picture("Color", Ui("colors", menu.paint_menu.transform).transform).gameObject;
        model.AddComponent<Button>();
        model.SetActive(false);
    }
}
