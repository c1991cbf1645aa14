/*
 * Tests the recharge screen: the coin packs the server offers, store purchases that are declined,
 * paid and verified, or refused at verification, the redeem-code web page, returning to a game
 * room after a recharge, and the Braintree test screen. Store.Approve decides what the store hands
 * back for a purchase, and UiWebViewPlugin exposes the redeem page so codes can be submitted and
 * its reply read.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class RechargeTests : Harness
{
    static NewRechargeItem[] Rows { get { return All<NewRechargeItem>(); } }

    /// <summary>
    /// Single fails the test unless exactly one pack shows that coin count.
    /// </summary>
    static NewRechargeItem Pack(string coins) { return Rows.Single(r => r.rechargeNameNum.text == coins); }

    /// <summary>
    /// Popups are looked up by their instantiated clone name.
    /// </summary>
    static bool Open(string popup) { return GameObject.Find(popup + "(Clone)") != null; }

    // Signed in, the recharge screen opened from Home's tab bar; waits for the packs.
    ServerUser OpenRecharge()
    {
        ServerUser user = SignedIn();
        Home();
        Press("ButtonIAP");
        RunUntil(() => ActiveScene == "RechargeScene" && Rows.Length == 4);
        Frames(2);
        return user;
    }

    // A paid purchase's receipt as the store hands it over, for the given transaction.
    static string Receipt(string transaction, string productId)
    {
        // A Google Play receipt naming the product and order, wrapped the way Unity IAP reports
        // it, with the transaction id on the outside.
        string purchase = JsonUtility.ToJson(new AndroidReceiptJson { json = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + transaction + "\"}", signature = "sig" });
        return JsonUtility.ToJson(new ReceiptJson { TransactionID = transaction, Payload = purchase, Store = "GooglePlay" });
    }

    void Buy(string coins)
    {
        Pack(coins).buyButton.Press();
        RunUntil(() => Open("BuyMCoinConfirmPopupView"));
        Frames(2);
        // The confirm popup must show the same coin count as the pack pressed.
        Assert.Equal(coins, All<BuyMCoinConfirmPopupView>()[0].textAmount.text);
        Press("ButtonYes");
    }

    [Fact]
    public void PacksTheServerOffersAreListedWithCoinsAndBonus()
    {
        OpenRecharge();
        Assert.Equal(new[] { "100", "220", "600", "1500" }, Rows.Select(r => r.rechargeNameNum.text));
        // The 220 pack is 200 base coins plus a 20 bonus.
        Assert.Equal("200", Pack("220").rechargeNum1.text);
        Assert.Equal("20", Pack("220").rechargeNum2.text);
        // The 1500 pack shows its limit button in place of the buy button.
        Assert.True(Pack("1500").buyButtonLimit.gameObject.activeInHierarchy);
        Assert.False(Pack("1500").buyButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void StoreDeclinesAndTheCoinsStay()
    {
        ServerUser user = OpenRecharge();
        Buy("220");
        Frames(10);
        Assert.DoesNotContain("Loading", Screen);
        // With no Store.Approve set the purchase does not go through: coins stay at 100 and no
        // success popup opens.
        Assert.Equal(100, user.MCoin);
        Assert.Equal(100, UserManager.GetUser().mCoin);
        Assert.False(Open("BuyAndRecycleSuccessPopUpView"));
    }

    [Fact]
    public void PaidPurchaseIsVerifiedAndTheCoinsRefreshed()
    {
        ServerUser user = OpenRecharge();
        Store.Approve = product => Receipt("GPA.1001", product.definition.storeSpecificId);
        Buy("220");
        // 100 + 220 = 320 once the server has verified the receipt.
        RunUntil(() => Open("BuyAndRecycleSuccessPopUpView") && UserManager.GetUser().mCoin == 320);
        Assert.Equal("220", All<BuyAndRecycleSuccessPopUpView>()[0].textAmount.text);
        Assert.Equal(320, user.MCoin);

        // A purchase the store hands over with no tap (one left pending) shows its own pack.
        RunUntil(() => !Screen.Contains("Toast"));
        Store.Approve = product => Receipt("GPA.1003", product.definition.storeSpecificId);
        // Bought through UnityIAPManager with no pack pressed; the com.claw.coins500 product
        // credits 600 coins, so 320 + 600 = 920, and the toast shows that pack.
        Singleton<UnityIAPManager>.Instance.PurchaseProduct("com.claw.coins500");
        RunUntil(() => UserManager.GetUser().mCoin == 920 && Screen.Contains("Toast \"RechargeSuccess\""));
        Assert.Contains("textAmount \"600\"", Screen);
    }

    [Fact]
    public void RefusedReceiptShowsTheVerifyFailure()
    {
        ServerUser user = OpenRecharge();
        // The receipt names a different product, so verification fails and the coins stay at 100.
        Store.Approve = product => Receipt("GPA.1002", "com.claw.other");
        Buy("220");
        RunUntil(() => Open("ConfirmPopupView"));
        Assert.Contains("\"驗証失敗\"", Screen);
        Assert.Equal(100, user.MCoin);
    }

    [Fact]
    public void RedeemPageCreditsAValidCodeOnce()
    {
        ServerUser user = OpenRecharge();
        Press("buttonExchange");
        RunUntil(() => UiWebViewPlugin.Page != null);
        UiWebViewPlugin.Submit("code=NOPE");
        // An unknown code gets a reply starting with 70001.
        RunUntil(() => UiWebViewPlugin.Page != null && UiWebViewPlugin.Page.StartsWith("70001"));
        UiWebViewPlugin.Submit("code=ABC123");
        // ABC123 adds 100 coins and closes the web view.
        RunUntil(() => UserManager.GetUser().mCoin == 200 && Screen.Contains("Toast \"RedeemSuccess\""));
        Assert.Null(UiWebViewPlugin.Showing);

        Press("buttonExchange");
        RunUntil(() => UiWebViewPlugin.Page != null);
        UiWebViewPlugin.Submit("code=ABC123");
        // Reusing the code gets a reply starting with 70002; the page stays open and the coins
        // stay at 200.
        RunUntil(() => UiWebViewPlugin.Page != null && UiWebViewPlugin.Page.StartsWith("70002"));
        Assert.NotNull(UiWebViewPlugin.Showing);
        Assert.Equal(200, user.MCoin);
    }

    [Fact]
    public void RechargeFromTheRoomsReadyWindowGoesBackToTheRoom()
    {
        SignedIn();
        // Sets ready_wait_ms to 100 before Home.
        livegame_standin_set("ready_wait_ms", 100);
        Home();
        All<SuperScrollView.ProductItemDetail>().First(card => card.textProductName.text == "Figure animal #4").GetComponent<Button>().Press();
        // Enters the room for a chosen product and waits until it is connected and the start
        // button can be pressed.
        RunUntil(() => ActiveScene == "RoomScene" && !Screen.Contains("== LoadingScene ==") && UserManager.GetUser().playState == EMPlayState.EMPLAY_CONNECTED && All<RoomViewController>().Length == 1 && All<RoomViewController>()[0].imageStartGame.GetComponent<Button>().interactable);
        RoomViewController room = All<RoomViewController>()[0];
        room.imageStartGame.GetComponent<Button>().Press();
        // Starting puts the user in EMPLAY_READY_START; Recharge is pressed during that window.
        RunUntil(() => UserManager.GetUser().playState == EMPlayState.EMPLAY_READY_START);
        room.imageRecharge.GetComponent<Button>().Press();
        RunUntil(() => ActiveScene == "RechargeScene" && Rows.Length == 4 && !Screen.Contains("== LoadingScene =="));
        Press("buttonExchange");
        RunUntil(() => UiWebViewPlugin.Page != null);
        UiWebViewPlugin.Submit("code=GIFT300");
        RunUntil(() => Screen.Contains("Toast \"RedeemSuccess\""));
        Press("buttonBack");
        // Back from recharge returns to the room, where the user is still in EMPLAY_READY_START.
        RunUntil(() => ActiveScene == "RoomScene" && !Screen.Contains("== LoadingScene ==") && All<RoomViewController>().Length == 1);
        RunUntil(() => All<RoomViewController>()[0].buttonInCoin.gameObject.activeInHierarchy);
        Assert.Equal(EMPlayState.EMPLAY_READY_START, UserManager.GetUser().playState);
    }

    [Fact]
    public void BraintreeTestScreenLogsInAndGetsTheUnpaidResult()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("BraintreeScene");
        Frames(2);
        CanvasScript screen = All<CanvasScript>()[0];
        Press("ButtonLogin");
        // Login fills the bearer field with a token the server knows and hides the overlay.
        RunUntil(() => screen.bearer.text != "" && !screen.overlay.activeSelf);
        Assert.NotNull(ServerData.UserForToken(screen.bearer.text));
        Press("ButtonPay");
        // The overlay shows while the payment runs and is hidden again when the result reports it
        // cancelled.
        Assert.True(screen.overlay.activeSelf);
        RunUntil(() => screen.sdk_result.text.Contains("cancelled") && !screen.overlay.activeSelf);
    }
}
