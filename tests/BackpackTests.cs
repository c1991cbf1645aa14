using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BackpackTests : Harness
{
    /// <summary>
    /// Set by OpenBag and null until then, so only tests that open the bag through OpenBag may read
    /// it.
    /// </summary>
    BackpackViewController bag;

    /// <summary>
    /// Only the rows the loop list has built so far, not the whole bag, so its length follows
    /// paging and scrolling.
    /// </summary>
    static BackpackItem[] Rows { get { return All<BackpackItem>(); } }

    /// <summary>
    /// Single throws unless exactly one visible row has the name, so the row must be on screen and
    /// its name unique.
    /// </summary>
    static BackpackItem Row(string name) { return Rows.Single(r => r.productName.text == name); }

    static void Go(SceneState scene) { Singleton<SceneChangeManager>.Instance.ChangeScene(scene); }

    /// <summary>
    /// Reads the first backpack controller found, so it assumes exactly one backpack screen is
    /// open.
    /// </summary>
    static string ConfirmText { get { return All<BackpackViewController>()[0].buttonConfirm.GetComponentInChildren<Text>().text; } }

    // Signed in, the backpack opened from Home's tab bar; waits for its first page.
    ServerUser OpenBag(bool xpt, Action<ServerUser> seed = null)
    {
        ServerUser user = SignedIn();
        user.IsXptBinded = xpt;
        // The seed runs before launch, so the first page the game fetches already includes it.
        seed?.Invoke(user);
        Home();
        Press("ButtonBag");
        RunUntil(() => ActiveScene == "BackpackScene" && Rows.Length > 0);
        Frames(2);
        bag = All<BackpackViewController>()[0];
        return user;
    }

    /// <summary>
    /// Waits until the tab can be pressed, presses it, then waits for the new row count, the
    /// pressed tab turning disabled and the confirm button enabled again, which together show the
    /// reload has finished.
    /// </summary>
    void Tab(Button tab, int rows)
    {
        RunUntil(() => tab.enabled);
        tab.Press();
        RunUntil(() => Rows.Length == rows && !tab.enabled && bag.buttonConfirm.enabled);
    }

    void Check(params string[] names)
    {
        // Each press toggles the named row's cell once, so every row must already be built on
        // screen.
        foreach (string name in names) Row(name).buttonCell.Press();
    }

    [Fact]
    public void TabsListTheBagRowsAreCheckedUpToTenAndDetailed()
    {
        // Console output is captured while the bag opens so the notification lines the game writes
        // can be checked; the finally block restores the console even if OpenBag times out.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        ServerUser user;
        try
        {
            // Inserts 8 extras at the front, copying the first seeded prize's times, so the
            // original prizes shift by 8: the first seeded prize becomes Bag[8] and the fourth
            // becomes Bag[11], as the asserts below use.
            user = OpenBag(false, u => u.Bag.InsertRange(0, Enumerable.Range(1, 8).Select(i => new ServerPrize
            {
                ProductId = 7000 + i, ProductNo = "EX" + i, Name = "Extra " + i, RecyclePrice = 5, CreateTime = u.Bag[0].CreateTime, Deadline = u.Bag[0].Deadline,
            })));
        }
        finally
        {
            Console.SetOut(console);
        }
        // The deadline reminders come from the page the server sent.
        Assert.Contains("[notification] #7001 at", log.ToString());
        Assert.Equal("16", bag.packNumber.text);
        // The pack count is 16 but only the first page of 10 rows is shown, matching the pageSize
        // of 10 restored in BagAnsweredWithAnErrorCodeShowsItsTip.
        Assert.Equal(10, Rows.Length);
        BackpackItem first = Row("Figure space #1");
        Assert.Equal("60", first.recoverNum.text);
        Assert.Equal(DateTimeHelper.GetDate(user.Bag[8].Deadline - 1).ToString("yyyy-MM-dd"), first.deadLine.text);
        Assert.True(first.recoverHolder.activeSelf);

        // Checks all 10 visible rows, which brings the count to 10; the confirm label reads Bind
        // because this user is not XPT-bound.
        Check(Rows.Select(r => r.productName.text).ToArray());
        Assert.Equal(10, BackpackManager.isCheckCount);
        Assert.Equal("Bind", ConfirmText);
        // Dragging the list up loads the second page, bringing the rows to all 16.
        Host.Drag(GameObject.Find("Canvas/mLoopListView"), new Vector2(0, 3000));
        RunUntil(() => Rows.Length == 16);
        Assert.Equal("CheckPending", Row("Plush space #3").stateDetail.text);
        Assert.False(Row("Gadget space #5").buttonCell.interactable);
        // An eleventh check is refused: the toggle stays off and the count stays at 10.
        Check("Figure animal #4");
        Assert.False(Row("Figure animal #4").mToggle.isOn);
        Assert.Equal(10, BackpackManager.isCheckCount);

        Row("Figure animal #4").buttonDetail.Press();
        RunUntil(() => All<ItemDetailsPopUpView>().Length == 1 && All<ItemDetailsPopUpView>()[0].textItemID.text != "");
        ItemDetailsPopUpView detail = All<ItemDetailsPopUpView>()[0];
        Assert.Equal("PZ104", detail.textItemID.text);
        Assert.Equal("ItemGetSourceFromPlay", detail.textSource.text);
        // Bag[11] is the fourth seeded prize after the 8 inserted ones, so its create time is what
        // the popup shows.
        Assert.Equal(DateTimeHelper.GetDate(user.Bag[11].CreateTime).ToString("yyyy-MM-dd HH:mm:ss"), detail.textTime.text);
        Press("ButtonConfirm");
        // A prize gone from the server: its error shows, not the last prize's details.
        user.Bag.RemoveAll(p => p.Name == "Gadget space #5");
        Row("Gadget space #5").buttonDetail.Press();
        RunUntil(() => Screen.Contains("Toast \"serverErrorCode_10000\""));
        Assert.Empty(All<ItemDetailsPopUpView>());

        Tab(bag.buttonPostal, 10);
        test panels = bag.GetComponent<test>();
        // The send panel must be the last child of its parent, so it is drawn above its siblings.
        Assert.Same(panels.tosend, panels.tosend.parent.GetChild(panels.tosend.parent.childCount - 1));
        Assert.True(Row("Extra 1").postHolder.activeSelf);
        Tab(bag.buttonElectronicVolume, 2);
        Assert.Equal(new[] { "Voucher 100", "Voucher 200" }, Rows.Select(r => r.productName.text));
        // Back on All, confirm for a user without an XPT binding opens the XPoint popup.
        Tab(bag.buttonAll, 10);
        bag.buttonConfirm.Press();
        RunUntil(() => GameObject.Find("XPointPopupView(Clone)") != null);
    }

    [Fact]
    public void RecyclingTurnsTheCheckedPrizesIntoXpt()
    {
        ServerUser user = OpenBag(true);
        Check("Figure space #1", "Gadget animal #2");
        // The two rows recycle for 60 and 70, so the total shown is 60 + 70 = 130.
        Assert.Equal("130", bag.recoverTotal.text);
        bag.buttonConfirm.Press();
        RunUntil(() => All<BagRecyclePopUpView>().Length == 1);
        BagRecyclePopUpView popup = All<BagRecyclePopUpView>()[0];
        Assert.Equal("130", popup.textRecycleTotal.text);
        Assert.Equal(new[] { "Figure space #1", "Gadget animal #2" }, Texts<BackpackRecycleListItem>(item => item.GetComponent<Text>()));
        Press("ButtonSubmit");
        // After submitting, the success popup appears and the list reloads from 8 rows to 6.
        RunUntil(() => All<BuyAndRecycleSuccessPopUpView>().Length == 1 && Rows.Length == 6);
        Assert.Equal("130", All<BuyAndRecycleSuccessPopUpView>()[0].textAmount.text);
        Assert.Equal(130, user.Xpt);
        Assert.Equal(6, user.Bag.Count);
        Assert.Equal(user.Bag.Select(p => p.Name).OrderBy(n => n), Rows.Select(r => r.productName.text).OrderBy(n => n));
        Assert.DoesNotContain(Rows, r => r.mToggle.isOn);
        Press("ButtonConfirm");
        // Removing a prize on the server only; the pull-down drag below refreshes the list and the
        // rows drop to 5.
        user.Bag.RemoveAt(0);
        Frames(2);
        Host.Drag(GameObject.Find("Canvas/mLoopListView"), new Vector2(0, -300));
        RunUntil(() => Rows.Length == 5);
        Assert.Equal(user.Bag.Select(p => p.Name).OrderBy(n => n), Rows.Select(r => r.productName.text).OrderBy(n => n));

        // Unbinding on the server makes the next recycle fail with the XPoint error popup, and the
        // bag keeps its 5 prizes.
        user.IsXptBinded = false;
        RunUntil(() => bag.buttonConfirm.enabled && Rows.Any(r => r.productName.text == "Figure animal #4"));
        Check("Figure animal #4");
        bag.buttonConfirm.Press();
        RunUntil(() => All<BagRecyclePopUpView>().Length == 1);
        Press("ButtonSubmit");
        RunUntil(() => GameObject.Find("XPointErrorPopupView(Clone)") != null);
        Assert.Equal(5, user.Bag.Count);
    }

    [Fact]
    public void ShippingFourPrizesOrdersThemToTheChosenAddress()
    {
        // The user gets one default address before launch, so the address list shows it ahead of
        // the add entry.
        ServerUser user = OpenBag(false, u => u.Addresses.Add(new ServerAddress { SlotId = 0, FullName = "Lin", Phone = "0912", Address = "1 Harbour Rd", Email = "lin@example.com", IsDefault = true }));
        Tab(bag.buttonPostal, 6);
        Check("Figure space #1", "Gadget animal #2", "Figure animal #4");
        // With three prizes checked the confirm button stays disabled; the fourth check enables it
        // as Ship(4).
        Assert.False(bag.buttonConfirm.interactable);
        Check("Plush animal #6");
        Assert.Equal("Ship(4)", ConfirmText);
        bag.buttonConfirm.Press();
        // Two items: the seeded address and the add entry, whose add content is shown.
        RunUntil(() => ActiveScene == "AddressListScene" && All<NewAddressItem>().Length == 2);
        Assert.Equal("1 Harbour Rd", All<NewAddressItem>()[0].textAddress.text);
        Assert.True(All<NewAddressItem>()[1].addContentGO.activeSelf);

        // Confirming with no address selected toasts the not-selected error; selecting the first
        // address and confirming places the order.
        Press("buttonConfirm");
        RunUntil(() => Screen.Contains("Toast \"errorCode_backpack_address_not_selected\""));
        All<NewAddressItem>()[0].GetComponent<Button>().Press();
        Press("buttonConfirm");
        // The seeded user already has 2 orders, so this one makes 3, and the bag drops from 8 to
        // 4.
        RunUntil(() => ActiveScene == "BackpackScene" && user.Orders.Count == 3);
        Assert.Equal(4, user.Bag.Count);
        Assert.Equal("1 Harbour Rd", user.Orders.Last().Address);
        Assert.DoesNotContain(user.Bag, p => p.Name == "Plush animal #6");
    }

    [Fact]
    public void AddressesAreCreatedCheckedAndMadeDefault()
    {
        ServerUser user = SignedIn();
        Home();
        Press("ButtonSetting");
        RunUntil(() => ActiveScene == "UserInfoScene");
        Press("buttonAddressDetail");
        // One item at first, the add entry, since this user has no addresses.
        RunUntil(() => ActiveScene == "AddressListScene" && All<NewAddressItem>().Length == 1);
        Press("ButtonAdd");
        RunUntil(() => ActiveScene == "AddressDetailScene" && All<AddressDetailViewController>().Length == 1);
        AddressDetailViewController detail = All<AddressDetailViewController>()[0];
        detail.inputName.Type("Lin");
        detail.inputPhone.Type("0912");
        // Back-dating the access token by a day (86400000 ms) makes the next request refresh it
        // first; the wait checks the timestamp moved forward and loading has ended, even though
        // the save is refused for the empty email.
        double expired = DateTimeHelper.TimeStamp() - 86400000d;
        UserManager.GetUser().timestamp = expired; // the token is refreshed first
        Press("buttonConfirm");
        RunUntil(() => Screen.Contains("Toast \"errorCode_address_email_is_empty\"") && UserManager.GetUser().timestamp > expired && !Screen.Contains("Loading"));
        detail.inputEmail.Type("lin@example.com");
        detail.inputAddress.Type("1 Harbour Rd");
        Press("buttonConfirm");
        RunUntil(() => user.Addresses.Count == 1 && Screen.Contains("Toast \"SettingSuccess\""));
        Assert.Equal("Lin", user.Addresses[0].FullName);
        // A new address is not the default until buttonDefault is pressed, which must update both
        // the server and the game's copy.
        Assert.False(user.Addresses[0].IsDefault);
        Press("buttonDefault");
        RunUntil(() => user.Addresses[0].IsDefault && UserManager.GetUser().addresses[0].isDefault);
        Press("buttonBack");
        RunUntil(() => ActiveScene == "AddressListScene" && All<NewAddressItem>().Length == 2);
        Assert.Equal("Lin", All<NewAddressItem>()[0].textName.text);
    }

    [Fact]
    public void ShippingOrdersAreListedAndDetailed()
    {
        ServerUser user = SignedIn();
        // Adds a third order after the 2 seeded ones.
        ServerData.NewOrder(user, "Lin", "0912", "lin@example.com", "1 Harbour Rd", ServerData.Ms(DateTime.UtcNow));
        Home();
        Go(SceneState.SHIPPING_ORDER_SCENE);
        RunUntil(() => All<ShippingOrderItem>().Length == 3);
        ShippingOrderItem[] rows = All<ShippingOrderItem>();
        // The list shows orders newest first, so row 0 is Orders[2] and row 2 is Orders[0].
        Assert.Equal(user.Orders.Select(o => o.OrderNo).Reverse(), rows.Select(r => r.orderNo.text));
        Assert.Equal(new[] { "ShippingOrderProcessing", "ShippingOrderCancel", "ShippingOrderSent" }, rows.Select(r => r.type.text));
        // rows[2] is the oldest order, which has two items and a remark.
        rows[2].GetComponent<Button>().Press();
        RunUntil(() => All<ShippingOrderDetailsPopUpView>().Length == 1 && All<ShippingOrderListItem>().Length == 2);
        ShippingOrderDetailsPopUpView popup = All<ShippingOrderDetailsPopUpView>()[0];
        Assert.Equal(user.Orders[0].OrderNo, popup.orderId.text);
        Assert.Equal("ShippingOrderSent", popup.status.text);
        Press("RemarkTab");
        RunUntil(() => All<ShippingOrderListItemRemark>().Length == 1 && All<ShippingOrderListItem>().Length == 0);
        Assert.Equal("Delivered by courier", All<ShippingOrderListItemRemark>()[0].remarkText.text);
        Press("ItemsTab");
        RunUntil(() => All<ShippingOrderListItem>().Length == 2 && All<ShippingOrderListItemRemark>().Length == 0);

        // An order without items shows none of the last order's; one gone from the server shows its error.
        Press("ButtonConfirm");
        RunUntil(() => All<ShippingOrderDetailsPopUpView>().Length == 0);
        // The newest order has no items, so the popup must not keep the previous order's two rows.
        rows[0].GetComponent<Button>().Press();
        RunUntil(() => All<ShippingOrderDetailsPopUpView>().Length == 1 && All<ShippingOrderDetailsPopUpView>()[0].orderId.text == user.Orders[2].OrderNo);
        Assert.Empty(All<ShippingOrderListItem>());
        Press("ButtonConfirm");
        RunUntil(() => All<ShippingOrderDetailsPopUpView>().Length == 0);
        // Orders[1] is the one rows[1] shows, so its detail request fails with code 10000.
        user.Orders.RemoveAt(1);
        rows[1].GetComponent<Button>().Press();
        RunUntil(() => Screen.Contains("Toast \"serverErrorCode_10000\""));
        Assert.Empty(All<ShippingOrderDetailsPopUpView>());

        // A failed next page is asked for again, not skipped.
        for (int i = 0; i < 9; i++)
        {
            // 3 orders + 9 new - 1 removed = 11, so after a refresh shows the first 10, the failed
            // load-more must be retried to reach 11.
            ServerData.NewOrder(user, "Lin", "0912", "lin@example.com", "1 Harbour Rd", ServerData.Ms(DateTime.UtcNow));
        }
        Host.Drag(GameObject.Find("mLoopListView"), new Vector2(0, -300));
        RunUntil(() => All<ShippingOrderItem>().Length == 10);
        DragFailing(GameObject.Find("mLoopListView"), 3000, "/base/bag/orderPage");
        Host.Drag(GameObject.Find("mLoopListView"), new Vector2(0, 3000));
        RunUntil(() => All<ShippingOrderItem>().Length == 11);
    }

    [Fact]
    public void ProfileShowsCoinsAndXptAndLeadsToItsScreens()
    {
        ServerUser user = SignedIn();
        user.MCoin = 150;
        user.IsXptBinded = true;
        user.Xpt = 240;
        Home();
        Press("ButtonSetting");
        // Waits for the XPT text to show the seeded 240, as the bind button is hidden for a bound
        // user.
        RunUntil(() => ActiveScene == "UserInfoScene" && Find<Text>("textXpt")?.text == "240");
        Assert.Equal("150", Find<Text>("textCoin").text);
        Assert.Null(GameObject.Find("buttonBindXpt"));
        foreach (var link in new[] { ("buttonGameRecord", "RecordScene"), ("buttonAddressDetail", "AddressListScene"), ("buttonShippingOrder", "ShippingOrderScene"), ("buttonGameSetting", "SettingScene"), ("buttonRecharge", "RechargeScene") })
        {
            // Each link starts from a fresh UserInfoScene and waits for the coin text, so every
            // press happens on a loaded profile.
            Go(SceneState.USER_INFO_SCENE);
            RunUntil(() => ActiveScene == "UserInfoScene" && Find<Button>(link.Item1) != null && Find<Text>("textCoin").text == "150");
            Press(link.Item1);
            RunUntil(() => ActiveScene == link.Item2);
        }
    }

    [Fact]
    public void OrderAndExchangeChecksRefuseWhatIsMissing()
    {
        // Pure checks without UI: an empty selection, or an address index of -1, is refused; one
        // id with index 0 passes.
        Assert.Equal(EMErrorCode.BACKPACK_PRODUCT_NOT_SELECTED, BackpackManager.CheckCanExchange(new System.Collections.Generic.List<long>()));
        Assert.Equal(EMErrorCode.BACKPACK_PRODUCT_NOT_SELECTED, BackpackManager.CheckCanAddOrder(new System.Collections.Generic.List<long>(), 0));
        Assert.Equal(EMErrorCode.BACKPACK_ADDRESS_NOT_SELECTED, BackpackManager.CheckCanAddOrder(new System.Collections.Generic.List<long> { 1 }, -1));
        Assert.Equal(EMErrorCode.SUCCESS, BackpackManager.CheckCanAddOrder(new System.Collections.Generic.List<long> { 1 }, 0));
    }

    [Fact]
    public void BagAnsweredWithAnErrorCodeShowsItsTip()
    {
        SignedIn();
        Home();
        // A page size of 0 makes the bag request come back with error code 10000; FreshStatics
        // does not reset pageSize, so the finally block puts it back to 10 for later tests.
        BackpackManager.pageSize = 0;
        try
        {
            Press("ButtonBag");
            RunUntil(() => ActiveScene == "BackpackScene" && Screen.Contains("Toast \"serverErrorCode_10000\""));
            Assert.Empty(Rows);
        }
        finally
        {
            BackpackManager.pageSize = 10;
        }
    }

    [Fact]
    public void FailedTokenRefreshDuringABagRequestAsksForLogin()
    {
        OpenBag(false);
        // Expiring the refresh token and back-dating the access timestamp forces a refresh on the
        // next bag request, which fails and ends in the login popup with the user signed out.
        ServerData.ExpireRefreshToken(UserManager.GetUser().refreshToken);
        UserManager.GetUser().timestamp = DateTimeHelper.TimeStamp() - 86400000d;
        Press("ButtonBag");
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Assert.False(UserManager.hasLogin);
    }
}
