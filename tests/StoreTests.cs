/*
 * Tests the gold store run by IAP. Purchases are declined unless
 * UnityPurchasing.TestPaymentsAccepted is set; once it is set, each pack adds its gold. Gold is
 * read both from ObscuredPrefs and from the menu's printed total. Restore depends on
 * Application.platform, which a test changes after Play.Start.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static MenuTests;

// The gold store: IAP through the Unity IAP stand-in, which answers unpaid unless a test switches it to pay.
public class StoreTests
{
    [Fact]
    public void BuyingGoldIsDeclinedAndReturnsToTheMainMenu()
    {
        Play.Start();
        Play.Run("MenuNew.Open_Gold_IAP");
        Assert.True(Named("GoldStore").activeSelf);
        // All three packs are declined; the printed failure names the 500 pack, the last one
        // tried.
        var shown = Play.Run("IAP.Buy50Gold", "IAP.Buy100Gold", "IAP.Buy500Gold", "show");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gold_500', PurchaseFailureReason: PaymentDeclined", shown);
        Assert.Contains("Gold: 5 GLD", shown);
        Assert.Equal(5, ObscuredPrefs.GetInt("Gold"));
        // After the failures, the store is closed and the menu is back in main menu mode.
        Assert.False(Named("GoldStore").activeSelf);
        Assert.True(Play.Find<MenuNew>().MainMenuMode);
    }

    [Fact]
    public void PaidPacksAddTheirGoldAndAnUnknownProductAddsNothing()
    {
        Play.Start();
        // The flag is static, so finally clears it and later tests are declined again even if an
        // assertion fails.
        UnityPurchasing.TestPaymentsAccepted = true;
        try
        {
            var shown = Play.Run("MenuNew.Open_Gold_IAP", "IAP.Buy50Gold", "IAP.Buy100Gold", "IAP.Buy500Gold", "show");
            // 5 + 50 + 100 + 500 = 655.
            Assert.Contains("Gold: 655 GLD", shown);
            Assert.Equal(655, ObscuredPrefs.GetInt("Gold"));
        }
        finally { UnityPurchasing.TestPaymentsAccepted = false; }

        // A product id the store does not know, passed straight to ProcessPurchase, leaves the
        // gold at 655.
        var unknown = new Product(new ProductDefinition("gold_9999", "gold_9999", ProductType.Consumable), true);
        Play.Find<IAP>().ProcessPurchase(new PurchaseEventArgs(unknown));
        Assert.Equal(655, ObscuredPrefs.GetInt("Gold"));
    }

    [Fact]
    public void RestoreFindsNothingToRestore()
    {
        Play.Start();
        // On the editor platform set by Play.Start, restore is not supported. On iPhone it runs
        // and continues but calls ProcessPurchase for nothing.
        Assert.Contains("Not supported on this platform", Play.Run("IAP.RestorePurchases"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        var said = Play.Run("IAP.RestorePurchases");
        Assert.Contains("RestorePurchases continuing: True", said);
        Assert.DoesNotContain("ProcessPurchase", said);
        Assert.Equal(5, ObscuredPrefs.GetInt("Gold"));
    }
}
