/*
 * Covers the bookmark and play-record screens. Bookmarks are saved locally through BookmarkManager
 * before Home launches, then the test pages, filters, edits and scrolls the bookmark list. Records
 * come from the seeded ServerUser.Records and are checked for content, load-more and pull-down
 * refresh, with DragFailing making one page request fail before the drag is repeated.
 */
using System.Linq;
using SuperScrollView;
using UnityEngine;
using Xunit;

public class BookmarkAndRecordTests : Harness
{
    static string[] Names { get { return Texts<ProductItemDetail>(card => card.textProductName); } }

    static void Go(SceneState scene)
    {
        Singleton<SceneChangeManager>.Instance.ChangeScene(scene);
    }

    [Fact]
    public void BookmarksAreListedPagedFilteredAndDeletedInEditMode()
    {
        SignedIn();
        // Six bookmarks, PZ101 to PZ106, saved before launch so the scene lists them.
        for (int i = 1; i <= 6; i++) BookmarkManager.SaveBookmarkProductNo("PZ10" + i, "/upload/save/PZ10" + i + ".png");
        Home();
        Press("ButtonBookmark");
        RunUntil(() => ActiveScene == "BookmarkScene" && Names.Length == 6);
        Assert.Equal("Figure space #1", Names[0]);
        Assert.Equal(6, All<UserBookmarkedProductItemDetail>().Length);
        Assert.NotNull(GameObject.Find("next"));
        Assert.Null(GameObject.Find("previous"));
        Press("next");
        RunUntil(() => GameObject.Find("previous") != null && GameObject.Find("next") == null);

        // Pressing a bookmarked item narrows the product list to that one product.
        All<UserBookmarkedProductItemDetail>()[1].GetComponent<UnityEngine.UI.Button>().Press();
        RunUntil(() => Names.Length == 1);
        Assert.Equal(new[] { "Gadget animal #2" }, Names);

        Press("buttonEdit");
        Assert.Equal("Done", Find<UnityEngine.UI.Text>("buttonEdit/Text").text);
        Assert.Equal(6, All<UserBookmarkedProductItemDetail>().Count(d => d.buttonDelete.activeSelf));
        // Deleting in edit mode removes PZ101 at once; the cached bookmark list is checked only
        // after edit mode ends.
        Press("buttonDelete");
        Assert.Equal(new[] { "PZ102", "PZ103", "PZ104", "PZ105", "PZ106" }, BookmarkManager.GetBookmarkProduct());
        Assert.Equal(5, All<UserBookmarkedProductItemDetail>().Length);
        Press("buttonEdit");
        RunUntil(() => Names.Length == 5);
        Assert.Equal("Edit", Find<UnityEngine.UI.Text>("buttonEdit/Text").text);
        Assert.Contains("PZ102", CacheHelper.GetString("BookmarkProduct"));
        Assert.DoesNotContain("PZ101", CacheHelper.GetString("BookmarkProduct"));

        // Seven more make 12 bookmarks: the drag loads the first 10, and after the failed
        // load-more the repeated drag reaches 12.
        for (int i = 107; i <= 113; i++) BookmarkManager.SaveBookmarkProductNo("PZ" + i, "/upload/save/PZ" + i + ".png");
        GameObject list = All<BookmarkProductViewController>()[0].mLoopListView.gameObject;
        Host.Drag(list, new Vector2(0, -6000));
        RunUntil(() => Names.Length == 10);
        DragFailing(list, 3000, "/base/product/getUserkeepProductNo");
        Host.Drag(list, new Vector2(0, 3000));
        RunUntil(() => Names.Length == 12);
    }

    [Fact]
    public void NoBookmarksShowTheEmptyImage()
    {
        SignedIn();
        Home();
        Press("ButtonBookmark");
        RunUntil(() => ActiveScene == "BookmarkScene" && GameObject.Find("userHaveNoBookmarkedProductImage") != null);
        Assert.Null(GameObject.Find("bookmarkProductScrollView"));
        Assert.Null(GameObject.Find("userBookmarkedScrollView"));
    }

    [Fact]
    public void PlayRecordsAreListedRefreshedAndLoadedMore()
    {
        ServerUser user = SignedIn();
        Home();
        Go(SceneState.GAME_RECORD_SCENE);
        // The first page holds 10 of the 12 seeded records, newest first.
        RunUntil(() => All<NewRecordItem>().Length == 10);
        NewRecordItem first = All<NewRecordItem>()[0];
        ServerRecord newest = user.Records[0];
        Assert.Equal(newest.ShopName, first.productName.text);
        Assert.Equal(newest.StartTime.GetDate().ToString("yyyy-MM-dd HH:mm:ss"), first.date.text);
        Assert.Equal("GetItemStatusSuccess", first.state.text);
        Assert.Equal("success", first.productDetails.sprite.name);
        Assert.Equal("GetItemStatusFail", All<NewRecordItem>()[1].state.text);

        GameObject list = GameObject.Find("Canvas/mLoopListView");
        DragFailing(list, 3000, "/base/game/getGrabDollGameByUserId");
        Host.Drag(list, new Vector2(0, 3000));
        RunUntil(() => All<NewRecordItem>().Length == 12);
        // A record starting later than the newest must come first after a pull-down refresh, which
        // reloads only the first page of 10.
        user.Records.Insert(0, new ServerRecord { Id = 13, ShopName = "Fresh play", StartTime = newest.StartTime + 1000, Won = true });
        DragFailing(list, -6000, "/base/game/getGrabDollGameByUserId");
        Host.Drag(list, new Vector2(0, -6000));
        RunUntil(() => All<NewRecordItem>().FirstOrDefault()?.productName.text == "Fresh play");
        Assert.Equal(10, All<NewRecordItem>().Length);

        Press("ButtonBack");
        RunUntil(() => ActiveScene == "HomeScene");
    }
}
