/*
 * Drives the Home scene through the shared harness: the product grid with pull-to-refresh and
 * load-more, the group and price filter and its saved habit, banners, tab-bar navigation with and
 * without a session, partner links and background music. Each test starts Home, signs in or saves
 * a cache first where needed, then presses named buttons or drags the list and polls with RunUntil
 * until the expected cards, chips, scene or server-side state appear. Several tests call
 * Host.Reset and FreshStatics and then open Home again, to check what the game restores from its
 * cache on the next start.
 */
using System.Linq;
using SuperScrollView;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : Harness
{
    /// <summary>
    /// The scrolling product list, found by its path in the hierarchy; every drag in these tests
    /// targets it.
    /// </summary>
    static GameObject ProductList { get { return GameObject.Find("productViewController/mLoopListView"); } }

    /// <summary>
    /// Product names read off every card currently on screen, so its length is how many products
    /// the list has loaded.
    /// </summary>
    static string[] Names { get { return Texts<ProductItemDetail>(card => card.textProductName); } }

    /// <summary>
    /// Chip labels with duplicates collapsed, so an assertion sees each chosen group or price range
    /// once.
    /// </summary>
    static string[] Chips { get { return Texts<CategoryItem>(chip => chip.textName).Distinct().ToArray(); } }

    // Back to Home from any scene, once the new Home has loaded.
    void BackHome()
    {
        // The Home controller that exists before the change is kept, so the wait below needs a
        // different instance; without it the wait would pass at once on the old Home.
        HomeViewController old = All<HomeViewController>().FirstOrDefault();
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
        RunUntil(() => All<HomeViewController>().Any(home => home != old));
        Frames(2);
    }

    static void Check(string category)
    {
        // Single fails the test if no toggle, or more than one, carries that title.
        All<CategoryToggle>().Single(t => t.textTitle.text == category).toggle.isOn = true;
    }

    [Fact]
    public void HomeListsTheMachinesTwoToARowAndPullsRefreshAndLoadMore()
    {
        // Rows hold two cards each: the first row's mItemList gives the first two products, in
        // order.
        Home();
        ProductListItem first = All<ProductListItem>()[0];
        Assert.Equal(5, All<ProductListItem>().Length);
        Assert.Equal(new[] { "Figure space #1", "Gadget animal #2" }, first.mItemList.Select(c => c.textProductName.text));
        Assert.Equal("60", first.mItemList[0].textPrice.text);
        Assert.Equal("RoomStatePlaying", first.mItemList[0].textState.text);
        Assert.Equal("RoomStateIdle", first.mItemList[1].textState.text);

        // Upward drags load more: the list grows 10, 20, then 24, and a drag with a failing search
        // in between adds nothing.
        Host.Drag(ProductList, new Vector2(0, 3000));
        RunUntil(() => Names.Length == 20);
        DragFailing(ProductList, 3000, "/base/product/search");
        Host.Drag(ProductList, new Vector2(0, 3000));
        RunUntil(() => Names.Length == 24);
        Host.Drag(ProductList, new Vector2(0, 3000));
        Frames(30);
        // After 24 products a further drag leaves pageIndex at 3, so no fourth page is requested.
        Assert.Equal(3, ProductManager.pageIndex);

        // A downward drag refreshes back to the first 10; ButtonHome also resets the list to 10
        // after it has grown.
        Host.Drag(ProductList, new Vector2(0, -6000));
        RunUntil(() => Names.Length == 10);
        Host.Drag(ProductList, new Vector2(0, 3000));
        RunUntil(() => Names.Length == 20);
        Press("ButtonHome");
        RunUntil(() => Names.Length == 10);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FilterSearchesByGroupsAndPriceAndIsKeptForTheNextStart()
    {
        SignedIn();
        Home();
        Press("ButtonFilter");
        // Three groups and exactly one price filter item make up the filter panel.
        RunUntil(() => All<GroupCategoryItem>().Length == 3);
        Assert.Single(All<GroupPriceFliterItem>());
        Check("Plush");
        Check("Space");
        GroupPriceFliterItem price = All<GroupPriceFliterItem>()[0];
        // A negative minimum raises the GroupPrizeMinError toast.
        price.inputMinPrice.Type("-1");
        RunUntil(() => Screen.Contains("Toast \"GroupPrizeMinError\""));
        price.inputMinPrice.Type("100");
        // A maximum below the minimum of 100 is replaced with 9999 in the field.
        price.inputMaxPrice.Type("50");
        Assert.Equal("9999", price.inputMaxPrice.text);
        price.inputMaxPrice.Type("250");
        Press("ButtonConfirm");
        RunUntil(() => Names.Length == 2);
        Assert.Equal(new[] { "Plush space #9", "Plush space #15" }, Names);
        Assert.Equal(new[] { "Plush", "Space", "100 - 250" }, Chips);
        // Search parameters carry the price range, an empty partnerId and one group entry per
        // checked category.
        Assert.Equal("&priceMin=100&priceMax=250&partnerId=&group=plush&group=space", ProductManager.GetSearchProductParams());

        // After the reset the same results and chips come back, so the signed-in choice outlives
        // the restart.
        Host.Reset();
        FreshStatics();
        Home();
        Assert.Equal(new[] { "Plush space #9", "Plush space #15" }, Names);
        Assert.Equal(new[] { "Plush", "Space", "100 - 250" }, Chips);

        Press("ButtonFilter");
        RunUntil(() => All<GroupCategoryItem>().Length == 3);
        // Reset then Confirm clears every chip, brings back the unfiltered 10, and leaves no
        // checked category in the stored habit.
        Press("ButtonReset");
        Press("ButtonConfirm");
        RunUntil(() => Names.Length == 10);
        Assert.Empty(Chips);
        Assert.DoesNotContain("\"isCheck\":true", CacheHelper.GetString("UserSearchHabit"));
    }

    [Fact]
    public void OneGroupIsSearchedWithTheEmptyGroupBeside()
    {
        Home();
        Press("ButtonFilter");
        RunUntil(() => All<GroupCategoryItem>().Length == 3);
        Check("Gadgets");
        Press("ButtonConfirm");
        // Checking only Gadgets yields 8 products, each named with Gadget.
        RunUntil(() => Names.Length == 8);
        Assert.All(Names, name => Assert.StartsWith("Gadget", name));
        // A single chosen group is sent with a second group entry of -1 beside it.
        Assert.EndsWith("&group=gadget&group=-1", ProductManager.GetSearchProductParams());
        // This test has no SignedIn call, and nothing is stored under UserSearchHabit.
        Assert.Equal("", CacheHelper.GetString("UserSearchHabit"));
    }

    // A saved choice: Space and a category the server has since dropped, and a price range.
    static void SaveHabit()
    {
        // Two checked categories in group 2, one of which the server's grouping list does not
        // offer.
        var theme = new Grouping { id = 2, name = "Theme", itemIsCheck = true, minPrice = 0, maxPrice = 9999 };
        theme.categoryList = new System.Collections.Generic.List<Category>
        {
            new Category { id = "space", name = "Space", groupId = 2, isCheck = true },
            new Category { id = "retired", name = "Retired", groupId = 2, isCheck = true },
        };
        // Group id 999 carries the price range 100 to 250 with no categories.
        var price = new Grouping { id = 999, name = "價格", minPrice = 100, maxPrice = 250, categoryList = new System.Collections.Generic.List<Category>() };
        // Stored under the same UserSearchHabit key the filter tests read back.
        CacheHelper.Save("UserSearchHabit", JsonHelper.GetJson(new GroupingSearchCache { groupings = new System.Collections.Generic.List<Grouping> { theme, price } }));
    }

    [Fact]
    public void SearchAnsweredWithAnErrorCodeShowsItsTip()
    {
        SignedIn();
        SaveHabit();
        SceneManager.LoadScene("LaunchScene");
        // The search made at launch from the saved habit is answered with error code 10000; the
        // test expects its toast and no cards.
        RunUntil(() => Screen.Contains("Toast \"serverErrorCode_10000\""));
        Assert.Empty(Names);
    }

    [Fact]
    public void SavedChoiceIsMergedIntoTheServersGroups()
    {
        SignedIn();
        SaveHabit();
        SceneManager.LoadScene("LaunchScene");
        RunUntil(() => ActiveScene == "HomeScene");
        Press("ButtonFilter");
        RunUntil(() => All<GroupCategoryItem>().Length == 3);
        // Only Space is switched on: the saved category the server no longer offers is dropped in
        // the merge.
        Assert.Equal(new[] { "Space" }, All<CategoryToggle>().Where(t => t.toggle.isOn).Select(t => t.textTitle.text));
        Assert.Equal("100", All<GroupPriceFliterItem>()[0].inputMinPrice.text);
        Press("ButtonConfirm");
        RunUntil(() => Names.Length == 8);
        Assert.All(Names, name => Assert.Contains("space", name));
        Assert.Equal(new[] { "Space", "100 - 250" }, Chips);

        bool fetched = false;
        // Refetching the groups does not undo the merge: the search still sends space plus the -1
        // entry.
        ProductManager.GetGroupingList(null, (success, e) => fetched = true);
        RunUntil(() => fetched);
        Assert.EndsWith("&group=space&group=-1", ProductManager.GetSearchProductParams());
    }

    [Fact]
    public void ValidBannersCycleEveryFiveSecondsAndATapOpensTheirLink()
    {
        // A banner that ended at time 1000 is added; the three dots below show it is not counted
        // as a page.
        ServerData.Banners.Add(new ServerBanner { StartTime = 0, EndTime = 1000, TapEventType = 1, TapContent = "https://old.example", ImgPath = "old.png" });
        Home();
        BannerViewController banner = All<BannerViewController>()[0];
        RunUntil(() => banner.mDotsRootObj.childCount == 3 && All<BannerItem>().Length == 1);
        Frames(2);
        Image[] dots = banner.mDotsRootObj.GetComponentsInChildren<Image>();
        // The current page's dot has a green channel of 207/255; other dots sit at 1.
        Assert.Equal(207 / 255f, dots[0].color.g, 3);
        All<BannerItem>()[0].GetComponent<Button>().Press();
        // The tap opens the news link of a banner from the server, not the expired banner's link.
        Assert.Equal(new[] { "https://www.app-site.example/news" }, Application.OpenedUrls);
        // After 330 frames the carousel has snapped to page 1 and the highlight has moved to the
        // second dot.
        Frames(330);
        Assert.Equal(1, banner.mLoopListView.CurSnapNearestItemIndex);
        Assert.Equal(207 / 255f, dots[1].color.g, 3);
        Assert.Equal(1f, dots[0].color.g);
        Frames(300);
        All<BannerItem>().Single().GetComponent<Button>().Press();
        // The banner shown after another 300 frames opens nothing: the list of opened links still
        // holds one.
        Assert.Single(Application.OpenedUrls);

        // None valid: no pages and no error.
        Host.Reset();
        FreshStatics();
        // With every banner expired, Home must load their textures without logging any error.
        ServerData.Banners.ForEach(b => b.EndTime = 1000);
        Home();
        RunUntil(() => BannerManager.GetBanner().TrueForAll(b => b.texture != null));
        Frames(2);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TabButtonsNeedASessionAndLeadToTheirScenes()
    {
        Home();
        Press("ButtonSetting");
        // A change or a back while Setting still loads is refused and leaves the history as it is.
        SceneChangeManager scenes = Singleton<SceneChangeManager>.Instance;
        scenes.ChangeScene(SceneState.MAIL_SCENE);
        // Setting's change is still in progress, so both a new change and a back leave
        // currentSceneState at SETTING_SCENE.
        Assert.Equal(SceneState.SETTING_SCENE, scenes.currentSceneState);
        scenes.BackScene();
        Assert.Equal(SceneState.SETTING_SCENE, scenes.currentSceneState);
        RunUntil(() => ActiveScene == "SettingScene");
        BackHome();
        Press("ButtonBag");
        // Without a session Bag opens the login popup and stays on Home; the guest button then
        // signs in.
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Assert.Equal("HomeScene", ActiveScene);
        Press("ButtonGuest");
        RunUntil(() => UserManager.hasLogin);

        // Once signed in each tab reaches its own scene, and Setting leads to UserInfoScene
        // instead of SettingScene.
        foreach (var tab in new[] { ("ButtonBag", "BackpackScene"), ("ButtonBookmark", "BookmarkScene"), ("ButtonIAP", "RechargeScene"), ("ButtonMail", "MailScene"), ("ButtonSetting", "UserInfoScene") })
        {
            BackHome();
            Press(tab.Item1);
            RunUntil(() => ActiveScene == tab.Item2);
        }
        BackHome();
        RunUntil(() => Find<Image>("imageUnread") != null);

        Host.Reset();
        FreshStatics();
        Home();
        // After the reset the session is restored without pressing anything.
        Assert.True(UserManager.hasLogin);
    }

    [Fact]
    public void PartnerLinkAtLaunchIsBoundAndItsCategoryChosen()
    {
        ServerUser user = SignedIn();
        ServerData.PartnerLink = "https://www.app-site.example/app?partnerId=P100";
        Home();
        // The launch link picks the partner's category chip and its 4 products.
        RunUntil(() => Chips.SequenceEqual(new[] { "Harbour Toys" }) && Names.Length == 4);
        Assert.Equal("P100", user.BindedPartnerId);
        Assert.Equal("P100", UserManager.GetUser().partnerId);
        // Once bound to the signed-in user, the pending partnerId is emptied.
        Assert.Equal("", ProductManager.partnerId);
    }

    [Fact]
    public void DeepLinkChoosesThePartnerAndTheNextLoginBindsIt()
    {
        Home();
        AndroidLinkProvider.Open("https://www.app-site.example/app?partnerId=P100");
        // Without a session the link only chooses the partner; the guest login that follows binds
        // it on the server.
        RunUntil(() => Chips.SequenceEqual(new[] { "Harbour Toys" }) && Names.Length == 4);
        Press("ButtonBag");
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Press("ButtonGuest");
        RunUntil(() => UserManager.GetUser().partnerId == "P100");
        Assert.Equal("", ProductManager.partnerId);
        Assert.Equal("P100", ServerData.UserForToken(HttpHelper.access_token).BindedPartnerId);
    }

    [Fact]
    public void HomeMusicPlaysAcrossScenesUnlessMuted()
    {
        SignedIn();
        Home();
        // Home creates a playing AudioSource clone, which is still playing after a visit to Mail.
        Assert.True(Find<AudioSource>("AudioSource(Clone)").isPlaying);
        Press("ButtonMail");
        RunUntil(() => ActiveScene == "MailScene");
        Press("ButtonBack");
        RunUntil(() => ActiveScene == "HomeScene" && All<HomeViewController>().Length == 1);
        Assert.True(Find<AudioSource>("AudioSource(Clone)").isPlaying);
        Host.Reset();
        FreshStatics();
        // With SoundStatus saved as true, no AudioSource clone is created at all.
        CacheHelper.Save("SoundStatus", true);
        Home();
        Assert.Null(Find<AudioSource>("AudioSource(Clone)"));
    }
}
