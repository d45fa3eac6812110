/*
 * Drives the garage menu through Play's button commands and checks money, car ownership and menu
 * state, all of which are kept in PlayerPrefs. Play.Start opens with a 10000 bank, while newGame:
 * false restarts the scene on the saved prefs. The same command, such as "Menu.NextButton", acts
 * on whichever menu is open: it steps through cars in the shop and moves the highlight in the main
 * menu. "show" prints the UI texts that the asserts search.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageMenuTests
{
    /// <summary>
    /// Uses MenuTests' lookup of a scene object by name.
    /// </summary>
    static GameObject Named(string name) { return MenuTests.Named(name); }

    [Fact]
    public void FirstStartGivesTheBankAndOpensTheCarShopUntilAFirstCarIsBought()
    {
        var shown = Play.Start("garage") + Play.Run("show");
        Assert.Contains("Bank: 10000 CR", shown);
        Assert.Contains("CarName: HACHI", shown);
        Assert.True(Named("CarsMenu").activeSelf);
        Assert.False(Named("MainMenu").activeSelf);

        PlayerPrefs.SetInt("Cash", 20000);
        // With 20000 cash, SILVIA is bought for 12000 and the restart shows 8000 left. Because a
        // first car is now owned, the garage opens on the main menu instead of the shop.
        Play.Run("Menu.NextButton", "Menu.SelectCar");
        shown = Play.Start("garage", newGame: false) + Play.Run("show");
        Assert.Contains("Bank: 8000 CR", shown);
        Assert.Contains("CarName: SILVIA", shown);
        Assert.True(Named("MainMenu").activeSelf);
        Assert.False(Named("CarsMenu").activeSelf);
    }

    [Fact]
    public void NextAndPrevSpawnTheNextCarWithItsPriceShownOnlyWhenNotOwned()
    {
        Play.Start("garage");
        var shown = Play.Run("Menu.NextButton", "show");
        Assert.Contains("CarName: SILVIA", shown);
        Assert.Contains("CarPrice: 12000 CR", shown);
        Assert.True(Named("PricePanel").activeSelf);
        // Each Next replaces the shown car, so only one Car exists at a time.
        Assert.Single(Object.FindObjectsOfType<Car>());

        // From SILVIA, two Nexts show SUPREME, yet one Prev brings back SILVIA, and two more Prevs
        // show HACHI. This holds only if the list stops at its ends rather than wrapping.
        Assert.Contains("CarName: SUPREME", Play.Run("Menu.NextButton", "Menu.NextButton", "show"));
        // Ownership is a PlayerPrefs flag stored under the car object's name, and once it is set
        // the price panel is hidden.
        PlayerPrefs.SetInt("Silvia(Clone)", 1);
        shown = Play.Run("Menu.PrevButton", "show");
        Assert.Contains("CarName: SILVIA", shown);
        Assert.False(Named("PricePanel").activeSelf);
        Assert.Contains("CarName: HACHI", Play.Run("Menu.PrevButton", "Menu.PrevButton", "show"));
    }

    [Fact]
    public void SelectCarBuysWithEnoughCashAndPicksAnOwnedCar()
    {
        Play.Start("garage");
        PlayerPrefs.SetInt("Cash", 12000);
        // Exactly 12000 is enough: the bank drops to 0, and the owned, first-car and selected-car
        // prefs are all set by the one press.
        var shown = Play.Run("Menu.NextButton", "Menu.SelectCar", "show");
        Assert.Contains("Bank: 0 CR", shown);
        Assert.Equal(1, PlayerPrefs.GetInt("Silvia(Clone)"));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstCar"));
        Assert.Equal(1, PlayerPrefs.GetInt("Car"));
        Assert.True(Named("MainMenu").activeSelf);

        // Selecting a car already owned, HACHI or the bought SILVIA, only changes the Car index
        // and charges nothing.
        Play.Run("Menu.GoCarShop", "Menu.PrevButton", "Menu.SelectCar");
        Assert.Equal(0, PlayerPrefs.GetInt("Car"));
        Play.Run("Menu.GoCarShop", "Menu.NextButton", "Menu.SelectCar");
        Assert.Equal(1, PlayerPrefs.GetInt("Car"));
        Assert.Equal(0, PlayerPrefs.GetInt("Cash"));
        Assert.True(Named("MainMenu").activeSelf);
    }

    [Fact]
    public void ShortOfCashNothingIsBoughtAndTheShopStaysOpen()
    {
        Play.Start("garage");
        // SILVIA's 12000 is more than the starting 10000, so nothing changes. Back also does not
        // leave the shop while no first car is owned.
        Play.Run("Menu.NextButton", "Menu.SelectCar", "Menu.Back");
        Assert.Equal(10000, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(0, PlayerPrefs.GetInt("Silvia(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("FirstCar"));
        Assert.True(Named("CarsMenu").activeSelf);
    }

    [Fact]
    public void MainMenuNextAndPrevMoveTheHighlight()
    {
        Play.Start("garage");
        // Selecting HACHI moves to the main menu, and Next shifts the highlight from PLAY to CARS.
        // After 30 steps the highlighted button is enabled, opaque and larger, while PLAY is
        // disabled at half alpha.
        Play.Run("Menu.SelectCar", "Menu.NextButton", "wait 30");
        Text play = Named("ButtonPLAY").GetComponent<Text>(), cars = Named("ButtonCARS").GetComponent<Text>();
        Assert.True(cars.GetComponent<Button>().enabled);
        Assert.False(play.GetComponent<Button>().enabled);
        Assert.Equal(1f, cars.color.a);
        Assert.Equal(0.5f, play.color.a);
        Assert.True(cars.fontSize > play.fontSize);

        // Four more Nexts reach EXIT, and one Prev goes back to PROVERSION, disabling EXIT's
        // button.
        Play.Run("Menu.NextButton", "Menu.NextButton", "Menu.NextButton", "Menu.NextButton");
        Assert.True(Named("ButtonEXIT").GetComponent<Button>().enabled);
        Play.Run("Menu.PrevButton");
        Assert.True(Named("ButtonPROVERSION").GetComponent<Button>().enabled);
        Assert.False(Named("ButtonEXIT").GetComponent<Button>().enabled);
    }

    [Fact]
    public void EachOfThe127ColourButtonsSavesItsBodyColourAndBackUpdatesTheBank()
    {
        Play.Start("garage");
        Play.Run("Menu.SelectCar", "Menu.GoCarShop", "Menu.NextButton");
        // Browsing to an unowned car and pressing Back shows the owned HACHI again.
        Assert.Contains("CarName: HACHI", Play.Run("Menu.Back", "show"));
        Play.Run("Menu.GoPaint");
        Assert.True(Named("PaintMenu").activeSelf);
        var colors = Named("colors").transform;
        Assert.Equal(127, colors.childCount);
        for (int i = 0; i < colors.childCount; i++)
        {
            var button = colors.GetChild(i);
            button.GetComponent<Button>().onClick.Invoke();
            var shade = button.GetComponent<Image>().color;
            // Each button saves its shade scaled by 1.6 under the shown car's name followed by
            // BodyColorR, G or B. For example, a red of 0.5 is stored as 0.8, compared to 4
            // decimal places.
            Assert.Equal(shade.r * 1.6f, PlayerPrefs.GetFloat("Hachi(Clone)BodyColorR"), 4);
            Assert.Equal(shade.g * 1.6f, PlayerPrefs.GetFloat("Hachi(Clone)BodyColorG"), 4);
            Assert.Equal(shade.b * 1.6f, PlayerPrefs.GetFloat("Hachi(Clone)BodyColorB"), 4);
        }

        PlayerPrefs.SetInt("Cash", 500);
        // Back reads Cash again, so a value set while painting shows up on the bank.
        Assert.Contains("Bank: 500 CR", Play.Run("Menu.Back", "show"));
        Assert.True(Named("MainMenu").activeSelf);
        Assert.False(Named("PaintMenu").activeSelf);
    }

    [Fact]
    public void GoCityLoadsCity1()
    {
        Play.Start("garage");
        PlayerPrefs.SetInt("Cash", 50000);
        // The car bought and selected here is the one spawned as Player in City1 after 5 steps.
        Play.Run("Menu.GoCarShop", "Menu.NextButton", "Menu.SelectCar", "Menu.GoCity", "wait 5");
        Assert.Equal("City1", Application.loadedLevelName);
        Assert.Equal("Silvia(Clone)", GameObject.FindGameObjectWithTag("Player").name);
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        Play.Start("garage");
        Play.Run("Menu.Exit");
        // Exit is observed through Engine.Quitting being set.
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void ProVersionOpensTheStorePage()
    {
        Play.Start("garage");
        // The page opening is seen as an OpenURL line in the text that Play.Run returns.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.MivaTra.MuscleDriftSimPro", Play.Run("Menu.ProVerision"));
    }
}
