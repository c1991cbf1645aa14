/*
 * Exercises the mailbox opened from Home's tab bar: listing, refresh and load-more, the empty
 * state, reading, claiming attachments, deleting one mail or all of them, and the scene links from
 * the mail screen. The default signed-in user's three server mails ("Welcome", "Daily gift" and
 * "New machines") are what most tests read and change, and the server-side ServerUser is checked
 * alongside the rows on screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MailTests : Harness
{
    /// <summary>
    /// Every mail row currently in the list.
    /// </summary>
    static MailItem[] Rows { get { return All<MailItem>(); } }

    static MailViewController View { get { return All<MailViewController>()[0]; } }

    // Signed in, the mailbox opened from Home's tab bar.
    ServerUser OpenMail()
    {
        ServerUser user = SignedIn();
        Home();
        Press("ButtonMail");
        // Waits until there are as many rows as the server holds mails for this user.
        RunUntil(() => ActiveScene == "MailScene" && Rows.Length == user.Mails.Count);
        Frames(2);
        return user;
    }

    void Read(string title)
    {
        Rows.Single(r => r.textTitle.text == title).GetComponent<Button>().Press();
        // The title in the detail view confirms the right mail opened; the 40 frames let it finish
        // showing.
        RunUntil(() => View.textTitle.text == title);
        Frames(40);
    }

    [Fact]
    public void MailboxListsTheMailsRefreshesAndLoadsMore()
    {
        ServerUser user = SignedIn();
        // Nine more mails take the user to 12, so the first page shows 10 and one load-more adds
        // 2.
        for (int i = 4; i <= 12; i++) user.Mails.Add(new ServerMail { MailId = i, Title = "Notice " + i, ExpiryTime = user.Mails[0].ExpiryTime });
        Home();
        Press("ButtonMail");
        RunUntil(() => ActiveScene == "MailScene" && Rows.Length == 10);
        Frames(2);
        Assert.Equal(new[] { "Welcome", "Daily gift", "New machines" }, Rows.Take(3).Select(r => r.textTitle.text));
        // Welcome starts read; Daily gift is unread and has an attachment.
        Assert.False(Rows[0].imageUnread.activeSelf);
        Assert.True(Rows[1].imageUnread.activeSelf && Rows[1].imageAttachment.activeSelf);
        Assert.False(View.textNoMail.gameObject.activeSelf);

        GameObject list = GameObject.Find("Canvas/mailListContent/loopListView");
        // A failing load-more leaves the list as it was; the next drag loads the last two.
        DragFailing(list, 3000, "/public/v1/getMailList");
        Host.Drag(list, new Vector2(0, 3000));
        RunUntil(() => Rows.Length == 12);
        // With one server mail removed, a failing refresh and then a real one bring the list back
        // to the first page of 10 with pageIndex 1.
        user.Mails.RemoveAt(11);
        DragFailing(list, -6000, "/public/v1/getMailList");
        Host.Drag(list, new Vector2(0, -6000));
        RunUntil(() => Rows.Length == 10 && MailManager.pageIndex == 1);
    }

    [Fact]
    public void NoMailShowsTheNoMailText()
    {
        ServerUser user = SignedIn();
        user.Mails.Clear();
        Home();
        Press("ButtonMail");
        RunUntil(() => ActiveScene == "MailScene" && Find<Text>("textNoMail") != null);
        Assert.Empty(Rows);
    }

    [Fact]
    public void ReadingOpensTheContentAndMarksItRead()
    {
        ServerUser user = OpenMail();
        Read("New machines");
        Assert.Equal("Try the new space prizes.", View.textMessage.text);
        Assert.True(View.buttonDelete.gameObject.activeSelf);
        Assert.False(View.buttonClaim.gameObject.activeSelf);
        // Opening the mail marks it read on the server, and its row's unread mark is gone after
        // Back.
        Assert.True(user.Mails[2].HasRead);
        Press("ButtonBack");
        RunUntil(() => Rows.Length == 3 && !Rows[2].imageUnread.activeSelf);
    }

    // Claims a mail's attachment straight through MailManager: "" when claimed, else the error text.
    string Claim(int mailId)
    {
        // null means the callback has not run yet; RunUntil waits for it to change.
        string answer = null;
        MailManager.ClaimAttachment(mailId, null, (success, e) => answer = success ? "" : e);
        RunUntil(() => answer != null);
        return answer;
    }

    [Fact]
    public void ClaimingAddsTheCoinsOnce()
    {
        ServerUser user = OpenMail();
        Read("Daily gift");
        // Daily gift holds 50 coins, and it cannot be deleted until claimed.
        Assert.Equal("50", View.textAttachmentAmount.text);
        Assert.False(View.buttonDelete.gameObject.activeSelf);
        Press("ButtonClaim");
        // 100 + 50 = 150, on the client and on the server.
        RunUntil(() => View.imageClaimed.gameObject.activeSelf && UserManager.GetUser().mCoin == 150);
        Assert.Equal(150, user.MCoin);
        Assert.True(View.buttonDelete.gameObject.activeSelf);

        // Claiming the same mail again, or mail 1, answers error code 10000 and adds no coins.
        Assert.Equal("serverErrorCode_10000", Claim(2));
        Assert.Equal("serverErrorCode_10000", Claim(1));
        Assert.Equal(150, user.MCoin);
    }

    [Fact]
    public void DeletingRemovesTheOpenMailAndDeleteAllTheRest()
    {
        ServerUser user = OpenMail();
        Read("New machines");
        Press("ButtonDelete");
        // Deleting the open mail removes it from the list and from the server.
        RunUntil(() => Rows.Length == 2 && user.Mails.Count == 2);
        Frames(40);
        Read("Daily gift");
        Press("ButtonClaim");
        RunUntil(() => View.imageClaimed.gameObject.activeSelf);
        Press("ButtonBack");
        // Delete all is only pressed once every row is read and the button is interactable; it
        // empties both the list and the server.
        RunUntil(() => Rows.All(r => !r.imageUnread.activeSelf) && View.buttonDeleteAll.interactable);
        Press("ButtonDeleteAll");
        RunUntil(() => user.Mails.Count == 0 && Rows.Length == 0 && Find<Text>("textNoMail") != null);
    }

    [Fact]
    public void MailBarAndBackLeadWhereHomesDo()
    {
        OpenMail();
        Press("ButtonBookmark");
        RunUntil(() => ActiveScene == "BookmarkScene");
        Press("ButtonHome");
        RunUntil(() => ActiveScene == "HomeScene" && All<HomeViewController>().Length == 1);
        Frames(2);
        Press("ButtonMail");
        RunUntil(() => ActiveScene == "MailScene" && Rows.Length == 3);
        Press("ButtonSetting");
        RunUntil(() => ActiveScene == "UserInfoScene");
        // Reopening Mail through the scene manager from UserInfoScene still lists three rows, and
        // its Back goes to Home.
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.MAIL_SCENE);
        RunUntil(() => ActiveScene == "MailScene" && Rows.Length == 3);
        Press("ButtonBack");
        RunUntil(() => ActiveScene == "HomeScene");
    }

    [Fact]
    public void MailListAnsweredWithAnErrorShowsItsTip()
    {
        SignedIn();
        Home();
        Press("ButtonMail");
        RunUntil(() => ActiveScene == "MailScene");
        // With pageIndex set to -1, LoadMoreData reports error code 10000 to its callback.
        MailManager.pageIndex = -1;
        string error = null;
        MailManager.LoadMoreData(null, (success, e) => error = success ? "" : e);
        RunUntil(() => error != null);
        Assert.Equal("serverErrorCode_10000", error);
    }
}
