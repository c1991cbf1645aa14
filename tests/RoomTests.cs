/*
 * Drives the claw-machine room through its UI and checks play state, coins and video against the
 * server data the harness holds. Most tests start with EnterRoom. It stores the view controller in
 * room and, for a signed-in user, waits for EMPLAY_CONNECTED. Taps go through the images' Button
 * components, and waits go through RunUntil on State, screen text or scene. livegame_standin_set
 * options given after EnterRoom replace its ready_wait_ms default or change later replies. The
 * last three tests skip the screen and call the adapter mock, the reply parsers and the Room
 * checks directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LiveGameSDK.Protocol;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests : Harness
{
    /// <summary>
    /// Set by EnterRoom and used by every room test after it. A return from another scene makes a
    /// new controller, so it must be looked up again.
    /// </summary>
    RoomViewController room;

    static EMPlayState State { get { return UserManager.GetUser().playState; } }

    // From Home, a tap on the machine's card; waits until the room is connected and the loading
    // scene gone.
    void EnterRoom(string machine = "Figure animal #4")
    {
        // A 100 ms ready wait is the default for each entered room. A test that needs a longer
        // booking phase sets its own value after entering.
        livegame_standin_set("ready_wait_ms", 100);
        Home();
        All<ProductItemDetail>().First(card => card.textProductName.text == machine).GetComponent<Button>().Press();
        RunUntil(() => ActiveScene == "RoomScene" && !Screen.Contains("== LoadingScene ==") && All<RoomViewController>().Length == 1);
        room = All<RoomViewController>()[0];
        // A guest never reaches EMPLAY_CONNECTED, so the !hasLogin branch lets guest tests go on
        // as soon as the room is shown.
        RunUntil(() => !UserManager.hasLogin || (State == EMPlayState.EMPLAY_CONNECTED && room.imageStartGame.GetComponent<Button>().interactable));
    }

    void Tap(Image image) { image.GetComponent<Button>().Press(); }

    [Fact]
    public void EnteringShowsTheMachineItsVideoAndTheRefreshedPrice()
    {
        SignedIn();
        // The entered machine's price is changed on the server, so textCost shows 95 only once the
        // room has fetched it.
        ServerData.Products[3].Price = 95;
        EnterRoom();
        Assert.Equal("Figure animal #4", room.textTitle.text);
        RunUntil(() => room.textCost.text == "95" && room.textViewerNumber.text == "3");
        Assert.True(RoomManager.GetRoom().isConnected);
        RunUntil(() => Screen.Contains("[_YTexture 160x120, 5 frames]"));

        int u = -1;
        // Reads the byte at offset 160*120 = 19200 of each received frame, which is the first byte
        // past a 160x120 plane.
        Action<IntPtr, int> frame = (data, length) => u = System.Runtime.InteropServices.Marshal.ReadByte(data, 160 * 120);
        LiveGameService.videoFrameReceivedCallback += frame;
        try
        {
            // The byte must go from 64 to 104 after the camera image is tapped, which shows that
            // the frame content changed with the tap.
            RunUntil(() => u == 64);
            Tap(All<VideoViewController>()[0].imageCamera);
            RunUntil(() => u == 104);
        }
        finally
        {
            // Unsubscribed in finally so the lambda stops writing u even when a wait fails.
            LiveGameService.videoFrameReceivedCallback -= frame;
        }

        // A reset reopens the stream into the same view.
        VideoManager.ResetVideo();
        Frames(1);
        // Captures the texture text together with its frame count; waiting for that exact text to
        // vanish shows that new frames reached the same view.
        string shown = Regex.Match(Screen, @"_YTexture 160x120, \d+ frames").Value;
        RunUntil(() => !Screen.Contains(shown));
    }

    [Fact]
    public void QueueInsertCoinSteerAndWinThenPlayAgainAndLose()
    {
        SignedIn().MCoin = 300;
        EnterRoom();
        Tap(room.imageStartGame);
        RunUntil(() => State == EMPlayState.EMPLAY_READY_START && room.textInCoinCountdownTime.text.EndsWith("s"));
        Assert.True(room.buttonInCoin.gameObject.activeInHierarchy);
        room.buttonInCoin.Press();
        RunUntil(() => State == EMPlayState.EMPLAY_PLAYING && room.textTime.text != "");
        // Each paid play here takes 90 coins: 300 becomes 210 after the first insert and 120 after
        // the retry.
        Assert.Equal("210", room.textMCoinNumber.text);
        Assert.True(room.controlHolder.activeSelf);

        GameObject stick = room.imageJoyStick.gameObject;
        // Pushes mostly along x, then mostly along y, holding each push for 18 frames and
        // releasing it for 12.
        foreach (Vector2 push in new[] { new Vector2(60, 5), new Vector2(5, 60) })
        {
            Host.Hold(stick, push);
            Frames(18);
            Host.Release(stick);
            Frames(12);
        }
        Tap(room.imageClaw);
        RunUntil(() => State == EMPlayState.EMPLAY_RESULT_WIN && room.textResultAgain.text.StartsWith("KeepPlaying("));
        Assert.True(room.resultHolder.activeSelf);

        Tap(room.imageResultAgain);
        RunUntil(() => State == EMPlayState.EMPLAY_PLAYING);
        Assert.Equal("120", room.textMCoinNumber.text);
        Tap(room.imageClaw);
        // The losing round returns to EMPLAY_READY_START with the insert button live again and the
        // result panel hidden.
        RunUntil(() => State == EMPlayState.EMPLAY_READY_START && room.buttonInCoin.interactable);
        Assert.False(room.resultHolder.activeSelf);

        // Extra time from the retry window: recharge, come back and insert the coin.
        Tap(room.imageRecharge);
        RunUntil(() => ActiveScene == "RechargeScene" && !Screen.Contains("== LoadingScene =="));
        // Tapping recharge from this window moved the countdown more than 20000 past the current
        // timestamp.
        Assert.True(RoomManager.GetRoom().countDownTimeStamp > DateTimeHelper.TimeStamp() + 20000);
        Press("buttonBack");
        // The room scene is loaded anew on the way back, so the controller is looked up again
        // before the insert.
        RunUntil(() => ActiveScene == "RoomScene" && !Screen.Contains("== LoadingScene ==") && All<RoomViewController>().Length == 1);
        room = All<RoomViewController>()[0];
        RunUntil(() => room.buttonInCoin.gameObject.activeInHierarchy && room.buttonInCoin.interactable);
        room.buttonInCoin.Press();
        RunUntil(() => State == EMPlayState.EMPLAY_PLAYING);
    }

    [Fact]
    public void CancellingTheQueueAsksFirstAndLeavingGoesBack()
    {
        SignedIn();
        EnterRoom();
        // A 60000 ms ready wait keeps the user in EMPLAY_BOOKING long enough to reach the cancel
        // button.
        livegame_standin_set("ready_wait_ms", 60000);
        Tap(room.imageStartGame);
        RunUntil(() => State == EMPlayState.EMPLAY_BOOKING && room.cancelBookingHolder.activeSelf);
        Tap(room.imageCancelBook);
        RunUntil(() => GameObject.Find("YesNoPopupView(Clone)") != null);
        Assert.Contains("\"CancelBookingTitle\"", Screen);
        // ButtonNo ends the booking: the state falls back to EMPLAY_CONNECTED and the start holder
        // returns.
        Press("ButtonNo");
        RunUntil(() => State == EMPlayState.EMPLAY_CONNECTED && room.startGameHolder.activeSelf);

        Tap(room.imageBack);
        RunUntil(() => ActiveScene == "HomeScene" && !Screen.Contains("== LoadingScene =="));
        Assert.False(RoomManager.GetRoom().isConnected);
    }

    [Fact]
    public void RechargeInTheReadyWindowExtendsItAndOpensRecharge()
    {
        SignedIn();
        EnterRoom();
        Tap(room.imageStartGame);
        RunUntil(() => State == EMPlayState.EMPLAY_READY_START);
        Tap(room.imageRecharge);
        RunUntil(() => ActiveScene == "RechargeScene" && !Screen.Contains("== LoadingScene =="));
        Assert.True(RoomManager.GetRoom().hasDelayTime);
        Assert.True(RoomManager.GetRoom().countDownTimeStamp > DateTimeHelper.TimeStamp() + 20000);
        Assert.Equal(EMPlayState.EMPLAY_READY_START, State);
    }

    [Fact]
    public void TooFewCoinsAreRefusedBeforeQueuingAndByTheMachine()
    {
        ServerUser user = SignedIn();
        user.MCoin = 50;
        EnterRoom();
        Tap(room.imageStartGame);
        // With 50 coins the client refuses the start tap: the popup shows and the state stays
        // EMPLAY_CONNECTED.
        RunUntil(() => Screen.Contains("\"RoomUserInsuffientMCoinTitle\""));
        Assert.Equal(EMPlayState.EMPLAY_CONNECTED, State);
        Press("ButtonConfirm");

        // Only the client balance is raised to 500, which passes the client check. The server user
        // keeps 50, and once the START_GAME override refuses the insert, the shown balance returns
        // to 50.
        UserManager.GetUser().mCoin = 500;
        livegame_standin_set("START_GAME", 50002);
        Tap(room.imageStartGame);
        RunUntil(() => State == EMPlayState.EMPLAY_READY_START);
        room.buttonInCoin.Press();
        RunUntil(() => Screen.Contains("\"RoomUserInsuffientMCoinTitle\""));
        RunUntil(() => room.textMCoinNumber.text == "50");
    }

    [Fact]
    public void FullQueueShowsItsPopup()
    {
        SignedIn();
        EnterRoom();
        // With the BOOKING override the queue refuses the user; the state stays EMPLAY_CONNECTED
        // and the start button stays usable.
        livegame_standin_set("BOOKING", 50001);
        Tap(room.imageStartGame);
        RunUntil(() => Screen.Contains("\"RoomBookingFullTitle\""));
        Assert.Equal(EMPlayState.EMPLAY_CONNECTED, State);
        Assert.True(room.imageStartGame.GetComponent<Button>().interactable);
    }

    [Fact]
    public void GuestWatchesButQueuingAsksForLogin()
    {
        EnterRoom();
        RunUntil(() => Screen.Contains("[_YTexture 160x120"));
        Assert.False(RoomManager.GetRoom().isConnected);
        Tap(room.imageStartGame);
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Press("ButtonGuest");
        RunUntil(() => State == EMPlayState.EMPLAY_CONNECTED && RoomManager.GetRoom().isConnected);
    }

    [Fact]
    public void BookmarkToggleAddsAndRemovesUpToTen()
    {
        SignedIn();
        EnterRoom();
        Tap(room.imageBookmark);
        Assert.Equal("Bookmarked", room.imageBookmark.sprite.name);
        Assert.Equal(new[] { "PZ104" }, BookmarkManager.GetBookmarkProduct());
        Tap(room.imageBookmark);
        Assert.Equal("NotBookmarked", room.imageBookmark.sprite.name);
        Assert.Empty(BookmarkManager.GetBookmarkProduct());

        // Fills the list with ten other products, PZ20 to PZ29. The next add is then refused: the
        // icon stays unset, the count stays at ten and the limit error shows.
        for (int i = 0; i < 10; i++) BookmarkManager.SaveBookmarkProductNo("PZ2" + i, "");
        Tap(room.imageBookmark);
        Assert.Equal("NotBookmarked", room.imageBookmark.sprite.name);
        Assert.Equal(10, BookmarkManager.GetBookmarkProduct().Count);
        RunUntil(() => Screen.Contains("\"BookmarkProductReachLimitError\""));
    }

    [Fact]
    public void MockAdapterDrivesARoundTripThroughTheHandlerAndRoomManager()
    {
        // The private static adapter is saved before mocking and put back in finally, so the mock
        // does not outlive this test.
        var field = typeof(AdapterFactory).GetField("adapter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        object real = field.GetValue(null);
        try
        {
            BaseCommand sent = null, received = null;
            // Connected, with 100 coins against a price of 10 and a STANDBY machine, so Booking
            // can succeed.
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
            UserManager.GetUser().mCoin = 100;
            RoomManager.GetRoom().bean = new Product { price = 10, status = "STANDBY" };
            // The mock records the outgoing command in sent and the parsed reply in received, and
            // answers with a BOOKING_ACK. The state is checked right after Booking returns, so the
            // reply is handled within that call.
            AdapterFactory.Mock(c => sent = c, c => received = c, CommandsHandler.GetCommand("BOOKING_ACK", "", 0));
            Assert.Equal(EMErrorCode.SUCCESS, RoomManager.Booking());
            Assert.Equal("BOOKING", sent.name);
            Assert.IsType<BookingCommand>(received);
            Assert.Equal(EMPlayState.EMPLAY_BOOKING, State);
        }
        finally
        {
            field.SetValue(null, real);
        }
    }

    [Fact]
    public void ReplyParsersKeepDefaultsOnShortOrBadData()
    {
        // Empty or non-numeric data leaves time at 0. With "30|x" only the first field is read,
        // giving 30.
        Assert.Equal(0, new ReadyStartGameCommand(0, "").time);
        Assert.Equal(0, new StartGameCommand(0, "soon").time);
        Assert.Equal(30, new StartGameCommand(0, "30|x").time);
        // "7|2" fills viewers and reservers; the missing third field leaves reserversFront at 0.
        var stats = new DeviceStatisticsCommand(0, "7|2");
        Assert.Equal(7, stats.viewers);
        Assert.Equal(2, stats.reservers);
        Assert.Equal(0, stats.reserversFront);
        // 5000000000 is beyond int range, so coin can hold it only because it is read as a long.
        Assert.Equal(5000000000L, new UserAccessAmountCommand(0, "5000000000").coin);
        Assert.Null(CommandsHandler.GetCommand("CONTROL_DEVICE_ACK", "", 0));
        Assert.IsType<QuitCommand>(CommandsHandler.GetCommand("QUIT", "", 0));
        Assert.Equal(1, CommandsHandler.GetCommand("WIN_PRIZE_ACK", "", 1).errorCode);
    }

    [Fact]
    public void RoomChecksRefuseInTheWrongPlayState()
    {
        // A fresh Room, separate from RoomManager's, with a price of 10, so the 100-coin checks
        // below fail only on state or video.
        Room checks = new Room { bean = new Product { price = 10, status = "STANDBY" } };
        Assert.Equal(EMErrorCode.USER_NOT_PLAYING, checks.CheckCanDownClaw(EMPlayState.EMPLAY_CONNECTED));
        Assert.Equal(EMErrorCode.USER_NOT_PLAYING, checks.CheckCanDownClaw(EMPlayState.EMPLAY_RESULT_WAITTING));
        Assert.Equal(EMErrorCode.SUCCESS, checks.CheckCanDownClaw(EMPlayState.EMPLAY_PLAYING));
        Assert.Equal(EMErrorCode.USER_NOT_BOOKING, checks.CheckCanCancelBooking(EMPlayState.EMPLAY_CONNECTED));
        Assert.Equal(EMErrorCode.USER_NOT_READY_START_GAME, checks.CheckCanStartGame(EMPlayState.EMPLAY_BOOKING, 100, EMVideoStatus.EMVideoConnected));
        Assert.Equal(EMErrorCode.VIDEO_CONNECT_ERROR, checks.CheckCanStartGame(EMPlayState.EMPLAY_READY_START, 100, 0));
        // CheckCanLeaveRoom takes no state argument and reads the user's play state, so that state
        // is set first.
        UserManager.GetUser().playState = EMPlayState.EMPLAY_PLAYING;
        Assert.Equal(EMErrorCode.USER_PLAYING, checks.CheckCanLeaveRoom());
        RoomManager.GetRoom().isConnected = true;
        // DisConnect refuses while playing and leaves both the connection flag and the state as
        // they were.
        Assert.Equal(EMErrorCode.USER_PLAYING, RoomManager.DisConnect());
        Assert.True(RoomManager.GetRoom().isConnected && State == EMPlayState.EMPLAY_PLAYING);
    }
}
