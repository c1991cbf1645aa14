/*
 * Runs the screen for one live claw-machine room. It binds the UI buttons, subscribes to the
 * room's connection, booking, game, claw and prize callbacks, and maps the user's play state onto
 * which panels and buttons are shown. Timers are two absolute millisecond deadlines stored on the
 * room object: SetCountDown and SetDownClawTimeOut write them, and FixedUpdate compares them with
 * DateTimeHelper.TimeStamp() to show countdowns, drop the claw, expire the insert-coin window or
 * raise the prize time-out popup. SetState writes the play state and RefreshState redraws it
 * through ChangeState. StartGame and Recharge act only inside CheckToken's success callback, and
 * most steps also send AppsFlyer and Google Analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Room;
using static LiveGameSDK.LiveGameEnums;

public class RoomViewController : MonoBehaviour
{
    [SerializeField]
    public Text textViewerNumber;
    [SerializeField]
    public Text textReserverNumber;
    [SerializeField]
    public Text textMCoinNumber;
    [SerializeField]
    public Text textXCoinNumber;
    [SerializeField]
    public Text textCost;
    [SerializeField]
    public Text textDiscountCost;
    [SerializeField]
    public Text textReserversFront;
    [SerializeField]
    public Text textCostInCoin;
    [SerializeField]
    public Text textDiscountCostInCoin;
    [SerializeField]
    public Text textInCoinCountdownTime;
    [SerializeField]
    public Text textTime;
    [SerializeField]
    public Text textTitle;
    [SerializeField]
    public Image imageProduct;
    [SerializeField]
    public Image imageProductDetail;
    [SerializeField]
    public Image imageCost;
    [SerializeField]
    public Image imageCostInCoin;
    [SerializeField]
    public Text textResultName;
    [SerializeField]
    public Text textResultAgain;
    [SerializeField]
    public Image imageResultBack;
    [SerializeField]
    public Image imageResultAgain;
    [SerializeField]
    public Image imageBack;
    [SerializeField]
    public Image imageRecharge;
    [SerializeField]
    public Image imageStartGame;
    [SerializeField]
    public Image imageCancelBook;
    [SerializeField]
    public Image imageJoyStick;
    [SerializeField]
    public Image imageClaw;
    [SerializeField]
    public Image imageBookmark;
    [SerializeField]
    public Sprite bookmarked;
    [SerializeField]
    public Sprite notBookmarked;
    [SerializeField]
    public GameObject startGameHolder;
    [SerializeField]
    public GameObject cancelBookingHolder;
    [SerializeField]
    public GameObject inCoinHolder;
    [SerializeField]
    public GameObject controlHolder;
    [SerializeField]
    public GameObject detailHolder;
    [SerializeField]
    public GameObject resultHolder;
    [SerializeField]
    public List<GameObject> listDiscountGameObject = new List<GameObject>();
    [SerializeField]
    public GameObject topContent;
    [SerializeField]
    public GameObject timeObject;
    [SerializeField]
    public Button buttonInCoin;
    [SerializeField]
    public Text textBottomTips;
    /// <summary>
    /// Back button's GameObject, cached in Awake. ChangeState hides it in the playing state and
    /// shows it in the connected, ready and win states.
    /// </summary>
    GameObject targetBackGO;

    /// <summary>
    /// Grey at 165/255 per channel, applied to the full price and its icon whenever the room has a
    /// discount.
    /// </summary>
    Color greyColor = new Color(165 / 255f, 165 / 255f, 165 / 255f);

    /// <summary>
    /// Tip text drawn by ShowBottomTips; it is set together with textBottomTips by the connect
    /// success and failure handlers.
    /// </summary>
    string bottomTips;
    /// <summary>
    /// Whole seconds left in the insert-coin or play-again window, written by UpdateTime on every
    /// step while that countdown runs. It is zeroed by UpdateDefault and reported in the
    /// Insert_coin event.
    /// </summary>
    public int inCoinTime = 0;
    /// <summary>
    /// Whole seconds of play time left, as last recorded by UpdateTime in the playing state.
    /// DownClaw reports it with its catch events.
    /// </summary>
    public int downClawTime = 0;

    /// <summary>
    /// When true, Clean also calls RoomManager.Clean(). Both paths that switch to the recharge
    /// scene set it to false first, so Clean then keeps the room manager's state.
    /// </summary>
    bool needRelease = true;

    /// <summary>
    /// Caches the back button, wires clicks, and subscribes every room callback handled below.
    /// Clean removes exactly this set, so any handler added here needs a matching removal there.
    /// </summary>
    void Awake()
    {
        targetBackGO = imageBack.gameObject;

        BindingClick();

        RoomManager.GetRoom().connectSuccessCallback += Handle_ConnectSuccessCallback;
        RoomManager.GetRoom().connectFailedCallback += Handle_ConnectFailedCallback;
        RoomManager.GetRoom().connectDeviceSuccessCallback += Handle_ConnectDeviceSuccessCallback;
        RoomManager.GetRoom().connectDeviceFailedCallback += Handle_ConnectDeviceFailedCallback;

        RoomManager.GetRoom().bookingSuccessCallback += Handle_BookingSuccessCallback;
        RoomManager.GetRoom().bookingFailedCallback += Handle_BookingFailedCallback;

        RoomManager.GetRoom().cancelBookingCallback += Handle_CancelBookingCallback;

        RoomManager.GetRoom().readyStartGameCallback += Handle_ReadyStartGameCallback;
        RoomManager.GetRoom().cancelReadyStartGameCallback += Handle_CancelReadyStartGameCallback;
        RoomManager.GetRoom().delayReadyStartGameSuccessCallback += Handle_DelayReadyStartGameSuccessCallback;
        RoomManager.GetRoom().delayReadyStartGameFailedCallback += Handle_DelayReadyStartGameFailedCallback;

        RoomManager.GetRoom().startGameSuccessCallback += Handle_StartGameSuccessCallback;
        RoomManager.GetRoom().startGameFailedCallback += Handle_StartGameFailedCallback;

        RoomManager.GetRoom().downClawSuccessCallback += Handle_DownClawSuccessCallback;
        RoomManager.GetRoom().downClawFailedCallback += Handle_DownClawFailedCallback;
        RoomManager.GetRoom().winPrizeCallback += Handle_WinPrizeCallback;

        RoomManager.GetRoom().deviceStatisticsCallback += Handle_DeviceStatisticsCallback;
        RoomManager.GetRoom().userAccessAmountCallback += Handle_UserAccessAmountCallback;
    }

    /// <summary>
    /// Fills title, product images, coin balance, prices and queue counts from the room and user,
    /// then draws the stored play state. It then fetches product data; the start button is enabled
    /// here only if that fetch succeeds, and the discount content is redrawn with the new values.
    /// </summary>
    void Start()
    {
        textTitle.text = RoomManager.GetRoom().bean.name;
        textResultName.text = RoomManager.GetRoom().bean.name;
        AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(RoomManager.GetRoom().bean.thumbnail, HostManager.productHost), imageProduct.gameObject);
        AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(RoomManager.GetRoom().bean.detailPicture, HostManager.productHost), imageProductDetail.gameObject);

        textMCoinNumber.text = UserManager.GetUser().mCoin.ToString();

        UpdateDiscountContent();

        // ChangeState rather than SetState, so the stored state is drawn without being rewritten
        // and the claw time-out is left untouched.
        ChangeState(UserManager.GetUser().playState);

        textViewerNumber.text = RoomManager.GetRoom().viewer.ToString();
        textReserverNumber.text = RoomManager.GetRoom().reserverFront.ToString();
        // The translated term is used as a format string, and its single argument is the number of
        // players queued in front.
        textReserversFront.text = string.Format(LocalizationManager.GetTermTranslation("RoomQueuingPosition"), RoomManager.GetRoom().reserverFront.ToString());

        ProductManager.GetRoomProduct(null, (success, error) =>
        {
            if (success)
            {
                UpdateDiscountContent();
                imageStartGame.GetComponent<Button>().interactable = true;
            }

        });


        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Game_Room", GetType().ToString());
        Dictionary<string, string> dictParam = new Dictionary<string, string>();
        dictParam.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Enter_device", dictParam);

        UpdateBookmark();
    }

    /// <summary>
    /// Both timers compare stored deadlines with the current time, so they count real elapsed time
    /// rather than steps.
    /// </summary>
    void FixedUpdate()
    {
        UpdateTime();

        CheckMachineState();
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// The joystick handler is assigned with = instead of +=, so it replaces whatever delegate the
    /// component held.
    /// </summary>
    void BindingClick()
    {
        imageBack.GetComponent<Button>().onClick.AddListener(Back);
        imageRecharge.GetComponent<Button>().onClick.AddListener(RechargeClick);

        imageStartGame.GetComponent<Button>().onClick.AddListener(StartGameClick);

        imageCancelBook.GetComponent<Button>().onClick.AddListener(CancelBookingClick);

        imageJoyStick.GetComponent<UniJoyStick>().onJoyStickUpdate = JoyStickUpdate;

        imageClaw.GetComponent<Button>().onClick.AddListener(ClawClick);

        imageBookmark.GetComponent<Button>().onClick.AddListener(BookmarkClick);

        imageResultBack.GetComponent<Button>().onClick.AddListener(AlertResultBackClick);

        imageResultAgain.GetComponent<Button>().onClick.AddListener(AlertResultAgainClick);

        buttonInCoin.onClick.AddListener(InCoinClick);
    }

    /// <summary>
    /// A discount value of -1 means no discount: the full price and its icon stay white and every
    /// object in listDiscountGameObject is hidden. Any other value greys the full price and shows
    /// the discount objects with discountPrice. The same rule is applied to the insert-coin copy of
    /// the prices.
    /// </summary>
    void UpdateDiscountContent()
    {
        textXCoinNumber.text = RoomManager.GetRoom().bean.recover.ToString();
        textCost.text = RoomManager.GetRoom().bean.price.ToString();
        textCost.color = RoomManager.GetRoom().bean.discount == -1 ? Color.white : greyColor;
        imageCost.color = RoomManager.GetRoom().bean.discount == -1 ? Color.white : greyColor;
        textCostInCoin.text = RoomManager.GetRoom().bean.price.ToString();
        textCostInCoin.color = RoomManager.GetRoom().bean.discount == -1 ? Color.white : greyColor;
        imageCostInCoin.color = RoomManager.GetRoom().bean.discount == -1 ? Color.white : greyColor;

        textDiscountCost.text = RoomManager.GetRoom().bean.discountPrice.ToString();
        textDiscountCostInCoin.text = RoomManager.GetRoom().bean.discountPrice.ToString();

        foreach (GameObject go in listDiscountGameObject)
        {
            go.SetActive(RoomManager.GetRoom().bean.discount == -1 ? false : true);
        }
    }

    /// <summary>
    /// BookmarkClick later decides by the sprite's asset name, so the two assigned sprites must be
    /// named "Bookmarked" and "NotBookmarked" for the toggle to work.
    /// </summary>
    void UpdateBookmark()
    {
        if (BookmarkManager.HasProductNoBookmarked(RoomManager.GetRoom().bean.productNo))
        {
            imageBookmark.sprite = bookmarked;
        }
        else
        {
            imageBookmark.sprite = notBookmarked;
        }
    }

    /// <summary>
    /// If the user is queued, the booking is cancelled before leaving. The video is closed in every
    /// case, but the scene changes back only when DisConnect returns SUCCESS; otherwise the user
    /// stays in the room.
    /// </summary>
    public void Back()
    {
        if (UserManager.GetUser().playState == EMPlayState.EMPLAY_BOOKING)//取消預定
        {
            CancelBooking();
        }

        VideoManager.CloseVideo();

        if (RoomManager.DisConnect() == EMErrorCode.SUCCESS)
        {
            Singleton<SceneChangeManager>.Instance.BackScene();
        }
    }

    void RechargeClick()
    {
        Recharge();
    }

    /// <summary>
    /// The start button is disabled at once. It is re-enabled by ChangeState, by the full-queue or
    /// low-coin errors, or by CheckToken's refresh callback.
    /// </summary>
    void StartGameClick()
    {
        SetStartButtonStatus(false);

        StartGame();
    }

    /// <summary>
    /// Disabling the insert-coin controls first keeps the button from being pressed again while the
    /// start request is pending.
    /// </summary>
    void InCoinClick()
    {
        HideInCoin();
        StartGameClick();
    }

    /// <summary>
    /// "Leave" is the No button's label, and AlertCancelBookingClick cancels only on ButtonNo, so
    /// "keep waiting" does nothing.
    /// </summary>
    void CancelBookingClick()
    {
        YesNoPopUp(LocalizationManager.GetTermTranslation("CancelBookingTitle"),
            LocalizationManager.GetTermTranslation("CancelBookingMsg"),
            LocalizationManager.GetTermTranslation("CancelBookingKeepWaiting"),
            LocalizationManager.GetTermTranslation("Leave"),
            AlertCancelBookingClick);
    }

    void ClawClick()
    {
        DownClaw();
    }

    /// <summary>
    /// The toggle is chosen by the current sprite's name. Adding is refused once the saved count
    /// reaches BOOKMARK_PRODUCT_LIMIT, and a tip is shown instead.
    /// </summary>
    void BookmarkClick()
    {
        Debug.Log("bookmark name: " + imageBookmark.sprite.name);
        if (imageBookmark.sprite.name == "Bookmarked")
        {
            BookmarkManager.RemoveBookmarkProductNo(RoomManager.GetRoom().bean.productNo, RoomManager.GetRoom().bean.thumbnail);
            UpdateBookmark();
        }
        else if (imageBookmark.sprite.name == "NotBookmarked")
        {
            if (BookmarkManager.GetBookmarkProduct().Count < BookmarkManager.BOOKMARK_PRODUCT_LIMIT)
            {
                BookmarkManager.SaveBookmarkProductNo(RoomManager.GetRoom().bean.productNo, RoomManager.GetRoom().bean.thumbnail);
                UpdateBookmark();
            }
            else
            {
                TipManager.Instance().showTip(LocalizationManager.GetTermTranslation("BookmarkProductReachLimitError"));
            }
        }
    }

    /// <summary>
    /// Only the direction is used. It is cast to int here and to EMLiveGameControl in SendControl,
    /// so both enums must share numeric values.
    /// </summary>
    void JoyStickUpdate(float radian, float power, EMUniJoyStickDirection direction)
    {
        SendControl((int)direction);
    }

    /// <summary>
    /// Leaving the result panel ends the play-again window: the state returns to connected and an
    /// insert-coin expiry event is logged.
    /// </summary>
    void AlertResultBackClick()
    {
        SetState(EMPlayState.EMPLAY_CONNECTED);

        InsertCoinExpire();

        resultHolder.SetActive(false);
    }

    void AlertResultAgainClick()
    {
        // The state is set to READY_START before StartGameClick, so StartGame takes its start-game
        // branch instead of booking a new queue place.
        SetState(EMPlayState.EMPLAY_READY_START);

        StartGameClick();

        resultHolder.SetActive(false);
    }

    void BookingFullAlertCloseClick()
    {
    }

    /// <summary>
    /// The No button carries the "Leave" label, so pressing it cancels the booking.
    /// </summary>
    void AlertCancelBookingClick(PopupView popup, Button button)
    {
        if (button.name == "ButtonNo")
        {
            CancelBooking();
        }
    }

    /// <summary>
    /// This popup is opened when the insert-coin countdown expires, after SetState has already
    /// moved to connected. ButtonYes (the rebook label) therefore makes StartGame book a new queue
    /// place.
    /// </summary>
    void AlertTimeOutCloseClick(PopupView popup, Button button)
    {
        if (button.name == "ButtonYes")
        {
            StartGameClick();
        }
    }

    void ShowGameTime()
    {
        timeObject.SetActive(true);
    }

    void HideGameTime()
    {
        timeObject.SetActive(false);
    }

    /// <summary>
    /// DownClaw sets a deadline of now + 25000 ms. RefreshState, which every claw, prize and state
    /// callback runs, clears it. If the deadline passes first, for example a claw at 100000 ms
    /// still pending at 125000 ms, the deadline is zeroed before the popup opens, so the popup
    /// appears once.
    /// </summary>
    void CheckMachineState()
    {
        if (RoomManager.GetRoom().downClawTimeStamp > 0)
        {
            double currentTimeStamp = DateTimeHelper.TimeStamp();
            if (RoomManager.GetRoom().downClawTimeStamp <= currentTimeStamp)
            {
                SetDownClawTimeOut(0);
                detailHolder.SetActive(true);

                ConfirmPopUp(LocalizationManager.GetTermTranslation("PrizeTimeOutTitle"), LocalizationManager.GetTermTranslation("PrizeTimeOutMsg"), LocalizationManager.GetTermTranslation("Close"));
            }
        }
    }

    /// <summary>
    /// Seconds are computed as (int)(deadline - now) / 1000: the cast comes before the integer
    /// division. For example, 28500 ms left gives 28, and -400 ms gives 0, which the callees treat
    /// as expired because they test seconds &gt; 0.
    /// </summary>
    void UpdateTime()
    {
        if (RoomManager.GetRoom().countDownTimeStamp > 0)
        {
            double currentTimeStamp = DateTimeHelper.TimeStamp();
            int seconds = (int)(RoomManager.GetRoom().countDownTimeStamp - currentTimeStamp) / 1000;

            switch (UserManager.GetUser().playState)
            {
                case EMPlayState.EMPLAY_READY_START:
                    timeObject.SetActive(true);
                    UpdateReadyStartCountDownTime(seconds);
                    // The ready countdown and the play-again label are both driven from the same
                    // deadline in this state.
                    if (UserManager.GetUser().playState == EMPlayState.EMPLAY_READY_START)
                    {
                        UpdateResultPlayAgainCountDownTime(seconds);
                    }
                    // Kept so StartGame can report how many seconds were left when the coin was
                    // inserted.
                    inCoinTime = seconds;
                    break;
                case EMPlayState.EMPLAY_PLAYING:
                    timeObject.SetActive(true);
                    UpdateGameCountDownTime(seconds);
                    downClawTime = seconds;
                    break;
                // After a win, Handle_WinPrizeCallback's 10 s deadline drives the play-again
                // countdown on the result panel.
                case EMPlayState.EMPLAY_RESULT_WIN:
                    timeObject.SetActive(false);
                    UpdateResultPlayAgainCountDownTime(seconds);
                    inCoinTime = seconds;
                    break;
                default:
                    UpdateDefault();
                    break;
            }
        }
        else
        {
            // With no deadline, the playing state is left as it is, and every other state is reset
            // through UpdateDefault on each step.
            switch (UserManager.GetUser().playState)
            {
                case EMPlayState.EMPLAY_PLAYING:
                    break;
                default:
                    UpdateDefault();
                    break;
            }
        }
    }

    /// <summary>
    /// Runs on every step while no countdown applies. It keeps the play-again button disabled with
    /// its plain label and zeroes both recorded times.
    /// </summary>
    void UpdateDefault()
    {
        textResultAgain.text = string.Format("{0}", LocalizationManager.GetTermTranslation("KeepPlaying"));
        imageResultAgain.GetComponent<Button>().interactable = false;

        inCoinTime = 0;
        downClawTime = 0;
    }

    /// <summary>
    /// At zero it offers to rebook, unless the result panel is open, then returns to connected and
    /// logs the expiry. Because the state has changed, the next step no longer enters this branch,
    /// so the popup opens once.
    /// </summary>
    void UpdateReadyStartCountDownTime(int seconds)
    {
        if (seconds > 0)
        {
            textInCoinCountdownTime.text = string.Format("{0}s", seconds.ToString());
        }
        else
        {
            if (resultHolder.activeSelf == false)
            {
                YesNoPopUp(LocalizationManager.GetTermTranslation("BookingCountdownExpireTitle"), LocalizationManager.GetTermTranslation("BookingCountdownExpireMsg"), LocalizationManager.GetTermTranslation("BookingCountdownExpireRebook"), LocalizationManager.GetTermTranslation("Cancel"), AlertTimeOutCloseClick);
            }
            SetState(EMPlayState.EMPLAY_CONNECTED);

            InsertCoinExpire();
        }
        HideGameTime();
    }

    /// <summary>
    /// At zero the claw is dropped automatically, which also arms the 25 s prize time-out, and the
    /// state moves to result-waiting so the drop is not repeated on the next step.
    /// </summary>
    void UpdateGameCountDownTime(int seconds)
    {
        if (seconds > 0)
        {
            textTime.text = seconds.ToString();
            ShowGameTime();
        }
        else
        {
            DownClaw();
            SetState(EMPlayState.EMPLAY_RESULT_WAITTING);
        }
    }

    /// <summary>
    /// While seconds remain, the label shows them in parentheses and the button is active. At zero
    /// the button is disabled, the state returns to connected and an expiry event is logged.
    /// </summary>
    void UpdateResultPlayAgainCountDownTime(int seconds)
    {
        if (seconds > 0)
        {
            textResultAgain.text = string.Format("{0}({1})", LocalizationManager.GetTermTranslation("KeepPlaying"), seconds.ToString()); ;
            imageResultAgain.GetComponent<Button>().interactable = true;
        }
        else
        {
            textResultAgain.text = string.Format("{0}", LocalizationManager.GetTermTranslation("KeepPlaying"));
            imageResultAgain.GetComponent<Button>().interactable = false;
            SetState(EMPlayState.EMPLAY_CONNECTED);

            InsertCoinExpire();
        }
        HideGameTime();
    }

    /// <summary>
    /// Uses a literal button label instead of a translated term, unlike the other popups.
    /// </summary>
    void ShowAlert(string title, string content)
    {
        ConfirmPopUp(title, content, "關閉");
    }

    /// <summary>
    /// The children are looked up by the names "TimeHolder", "ImageArrow" and "ImageMCoin". If one
    /// is renamed in the prefab, Find returns null and the following .gameObject access throws.
    /// </summary>
    void ShowInCoin()
    {
        buttonInCoin.gameObject.SetActive(true);
        buttonInCoin.interactable = true;
        inCoinHolder.transform.Find("TimeHolder").gameObject.SetActive(true);
        inCoinHolder.transform.Find("ImageArrow").gameObject.SetActive(true);
        inCoinHolder.transform.Find("ImageMCoin").gameObject.SetActive(true);
    }

    /// <summary>
    /// The insert-coin button object stays active but non-interactable here; ChangeState hides it
    /// in the connected state.
    /// </summary>
    void HideInCoin()
    {
        buttonInCoin.interactable = false;
        inCoinHolder.transform.Find("ImageArrow").gameObject.SetActive(false);
        inCoinHolder.transform.Find("ImageMCoin").gameObject.SetActive(false);
        inCoinHolder.transform.Find("TimeHolder").gameObject.SetActive(false);
    }



    /// <summary>
    /// GUI.Label draws only when called from OnGUI. The tip is right-aligned in a 20 px strip
    /// placed 30 px above the bottom of the screen resolution, inset 5 px on each side.
    /// </summary>
    void ShowBottomTips()
    {
        GUIStyle textStyle = new GUIStyle();
        textStyle.normal.background = null;
        textStyle.normal.textColor = new Color(1, 1, 1);
        textStyle.fontSize = 25;
        textStyle.alignment = TextAnchor.MiddleRight;
        GUI.Label(new Rect(5, Screen.currentResolution.height - 30, (float)Screen.currentResolution.width - 10, 20), bottomTips, textStyle);
    }

    public void SetStartButtonStatus(bool isStart)
    {
        imageStartGame.GetComponent<Button>().interactable = isStart;
    }

    void ResetLocalizable()
    {
    }

    /// <summary>
    /// Unsubscribes exactly the handlers Awake added. The room manager is also released unless
    /// needRelease was cleared by a transition to the recharge scene.
    /// </summary>
    public void Clean()
    {
        RoomManager.GetRoom().connectSuccessCallback -= Handle_ConnectSuccessCallback;
        RoomManager.GetRoom().connectFailedCallback -= Handle_ConnectFailedCallback;
        RoomManager.GetRoom().connectDeviceSuccessCallback -= Handle_ConnectDeviceSuccessCallback;
        RoomManager.GetRoom().connectDeviceFailedCallback -= Handle_ConnectDeviceFailedCallback;

        RoomManager.GetRoom().bookingSuccessCallback -= Handle_BookingSuccessCallback;
        RoomManager.GetRoom().bookingFailedCallback -= Handle_BookingFailedCallback;

        RoomManager.GetRoom().cancelBookingCallback -= Handle_CancelBookingCallback;

        RoomManager.GetRoom().readyStartGameCallback -= Handle_ReadyStartGameCallback;
        RoomManager.GetRoom().cancelReadyStartGameCallback -= Handle_CancelReadyStartGameCallback;
        RoomManager.GetRoom().delayReadyStartGameSuccessCallback -= Handle_DelayReadyStartGameSuccessCallback;
        RoomManager.GetRoom().delayReadyStartGameFailedCallback -= Handle_DelayReadyStartGameFailedCallback;

        RoomManager.GetRoom().startGameSuccessCallback -= Handle_StartGameSuccessCallback;
        RoomManager.GetRoom().startGameFailedCallback -= Handle_StartGameFailedCallback;

        RoomManager.GetRoom().downClawSuccessCallback -= Handle_DownClawSuccessCallback;
        RoomManager.GetRoom().downClawFailedCallback -= Handle_DownClawFailedCallback;
        RoomManager.GetRoom().winPrizeCallback -= Handle_WinPrizeCallback;

        RoomManager.GetRoom().deviceStatisticsCallback -= Handle_DeviceStatisticsCallback;
        RoomManager.GetRoom().userAccessAmountCallback -= Handle_UserAccessAmountCallback;

        if (needRelease == true)
        {
            RoomManager.Clean();
        }
    }

    /// <summary>
    /// Once the room is connected, the device is joined with the room's deviceNo and the user id;
    /// its success then redraws the state. The connecting tip is cleared.
    /// </summary>
    void Handle_ConnectSuccessCallback()
    {
        LogHelper.Info(string.Format("userId = {0}", UserManager.GetUser().userId));

        RoomManager.ConnectDevice(RoomManager.GetRoom().bean.deviceNo, UserManager.GetUser().userId);

        textBottomTips.text = string.Empty;
        bottomTips = string.Empty;
    }

    /// <summary>
    /// Shows any mapped error popup and sets the translated "Connecting" tip in both tip fields.
    /// </summary>
    void Handle_ConnectFailedCallback(int code)
    {
        ErrorCodeSwitcher(code);

        textBottomTips.text = LocalizationManager.GetTermTranslation("Connecting");
        bottomTips = LocalizationManager.GetTermTranslation("Connecting");
    }

    void Handle_ConnectDeviceSuccessCallback()
    {
        RefreshState();
    }

    void Handle_ConnectDeviceFailedCallback(int code)
    {
        ErrorCodeSwitcher(code);
    }

    void Handle_BookingSuccessCallback()
    {
        RefreshState();
    }

    void Handle_BookingFailedCallback(int code)
    {
        RefreshState();
        ErrorCodeSwitcher(code);
    }

    void Handle_CancelBookingCallback(int code)
    {
        RefreshState();
        ErrorCodeSwitcher(code);
    }

    /// <summary>
    /// time is in seconds. The handler vibrates, redraws the ready state and sets the deadline that
    /// UpdateTime shows as the insert-coin countdown.
    /// </summary>
    void Handle_ReadyStartGameCallback(int time)
    {
        Handheld.Vibrate();
        RefreshState();
        SetCountDown(time);
    }

    void Handle_CancelReadyStartGameCallback(int code)
    {
        RefreshState();
        ErrorCodeSwitcher(code);
    }

    /// <summary>
    /// The ready countdown is extended, then the scene switches to recharge with needRelease
    /// cleared, so the room manager is not released by Clean.
    /// </summary>
    void Handle_DelayReadyStartGameSuccessCallback(int time)
    {
        SetCountDown(time);
        needRelease = false;
        VideoManager.CloseVideo();
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
    }

    void Handle_DelayReadyStartGameFailedCallback(int code)
    {
        ErrorCodeSwitcher(code);
    }

    /// <summary>
    /// The balance is reduced locally by discountPrice. This shown value holds until
    /// userAccessAmountCallback or RefreshUserInfo supplies one from the server.
    /// </summary>
    void Handle_StartGameSuccessCallback(int time)
    {
        RefreshState();
        SetCountDown(time);

        UserManager.GetUser().mCoin -= RoomManager.GetRoom().bean.discountPrice;
        textMCoinNumber.text = UserManager.GetUser().mCoin.ToString();
    }

    /// <summary>
    /// After a failure, the balance is reloaded from the server unless the error is the video
    /// connection error.
    /// </summary>
    void Handle_StartGameFailedCallback(int code)
    {
        RefreshState();
        ErrorCodeSwitcher(code);

        if (code != (int)EMErrorCode.VIDEO_CONNECT_ERROR)
        {
            RefreshUserInfo();
        }
    }

    void Handle_DownClawSuccessCallback()
    {
        RefreshState();
    }

    void Handle_DownClawFailedCallback(int code)
    {
        RefreshState();
        ErrorCodeSwitcher(code);
    }

    /// <summary>
    /// result is true for a win. The 10 s deadline becomes the play-again window when the state is
    /// RESULT_WIN. The outcome is sent to both analytics services.
    /// </summary>
    void Handle_WinPrizeCallback(bool result)
    {
        RefreshState();
        SetCountDown(10);

        AppsFlyerHandler.CatchResult(result ? "true" : "false", RoomManager.GetRoom().bean.deviceNo);

        Dictionary<string, string> dictParam = new Dictionary<string, string>();
        dictParam.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
        dictParam.Add("Result", result ? "Success" : "Failed");
        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Catch_result", dictParam);
    }

    /// <summary>
    /// The queue position is shown only while the user is booking; in any other state it is shown
    /// as 0.
    /// </summary>
    void Handle_DeviceStatisticsCallback(int viewerNum, int reserverNum, bool state, int reserversFrontNum)
    {
        textViewerNumber.text = viewerNum.ToString();
        textReserverNumber.text = reserverNum.ToString();

        int queuePosition = UserManager.GetUser().playState == EMPlayState.EMPLAY_BOOKING ? reserversFrontNum : 0;
        textReserversFront.text = string.Format(LocalizationManager.GetTermTranslation("RoomQueuingPosition"), queuePosition.ToString());
    }

    void Handle_UserAccessAmountCallback(Int64 coin)
    {
        textMCoinNumber.text = coin.ToString();
    }

    /// <summary>
    /// The first callback opens a loading indicator and the second closes it, updating the balance
    /// only on success.
    /// </summary>
    void RefreshUserInfo()
    {
        UserManager.GetUserInfo(() =>
        {
            TipManager.Instance().ShowLoading(string.Empty);

        }, (success, error) =>
        {
            TipManager.Instance().DismissLoading();

            if (success)
            {
                textMCoinNumber.text = UserManager.GetUser().mCoin.ToString();
            }
        });
    }

    /// <summary>
    /// Writes the state on the user object and redraws. RefreshState also zeroes the claw time-out,
    /// so any state change cancels a pending prize time-out popup.
    /// </summary>
    public void SetState(EMPlayState value)
    {
        UserManager.GetUser().playState = value;

        RefreshState();
    }

    public void RefreshState()
    {
        SetDownClawTimeOut(0);

        ChangeState(UserManager.GetUser().playState);
    }

    /// <summary>
    /// Stores an absolute deadline in milliseconds: 30 s at now = 1000 gives 31000. Zero or a
    /// negative value clears it, which stops UpdateTime's countdown branch.
    /// </summary>
    public void SetCountDown(int seconds)
    {
        if (seconds > 0)
        {
            double currentTimeStamp = DateTimeHelper.TimeStamp();
            RoomManager.GetRoom().countDownTimeStamp = currentTimeStamp + (seconds * 1000);
        }
        else
        {
            RoomManager.GetRoom().countDownTimeStamp = 0;
        }
    }

    /// <summary>
    /// Same deadline scheme as SetCountDown, used for the claw result time-out that
    /// CheckMachineState checks.
    /// </summary>
    public void SetDownClawTimeOut(int seconds)
    {
        if (seconds > 0)
        {
            double currentTimeStamp = DateTimeHelper.TimeStamp();
            RoomManager.GetRoom().downClawTimeStamp = currentTimeStamp + (seconds * 1000);
        }
        else
        {
            RoomManager.GetRoom().downClawTimeStamp = 0;
        }
    }

    /// <summary>
    /// Only shows and hides objects; it never writes the state. The booking and result-waiting
    /// cases touch a few objects and leave the rest as the previous state set them. Values not
    /// listed change nothing.
    /// </summary>
    void ChangeState(EMPlayState newValue)
    {
        switch (newValue)
        {
            case EMPlayState.EMPLAY_CONNECTED:
                // In the connected state the start button is enabled only when the video is ready;
                // otherwise it keeps its current interactable setting.
                if (GetReady())
                {
                    SetStartButtonStatus(true);
                }
                timeObject.SetActive(false);
                imageCancelBook.GetComponent<Button>().interactable = true;
                imageRecharge.GetComponent<Button>().interactable = true;

                targetBackGO.SetActive(true);
                startGameHolder.SetActive(true);
                cancelBookingHolder.SetActive(false);
                inCoinHolder.SetActive(false);
                buttonInCoin.gameObject.SetActive(false);
                controlHolder.SetActive(false);
                detailHolder.SetActive(true);

                break;
            case EMPlayState.EMPLAY_BOOKING: //正在排隊
                timeObject.SetActive(false);
                SetStartButtonStatus(true);
                imageCancelBook.GetComponent<Button>().interactable = true;
                imageRecharge.GetComponent<Button>().interactable = true;
                startGameHolder.SetActive(false);
                cancelBookingHolder.SetActive(true);
                break;
            case EMPlayState.EMPLAY_READY_START: //遊戲室準備中
                targetBackGO.SetActive(true);
                SetStartButtonStatus(true);
                imageCancelBook.GetComponent<Button>().interactable = true;
                imageRecharge.GetComponent<Button>().interactable = true;

                startGameHolder.SetActive(false);
                cancelBookingHolder.SetActive(false);
                inCoinHolder.SetActive(true);
                controlHolder.SetActive(false);
                detailHolder.SetActive(true);
                ShowInCoin();
                break;
            case EMPlayState.EMPLAY_PLAYING: //遊戲實況中
                timeObject.SetActive(true);
                targetBackGO.SetActive(false);
                SetStartButtonStatus(false);
                imageRecharge.GetComponent<Button>().interactable = false;

                controlHolder.SetActive(true);
                detailHolder.SetActive(false);

                HideInCoin();

                // Logs the start delay once per start, clearing the flag StartGame set. It then
                // arms checkPlayGameTime for DownClaw's game-length timing.
                if (Singleton<GoogleAnalyticsController>.Instance.checkStartGameDelay)
                {
                    Singleton<GoogleAnalyticsController>.Instance.checkStartGameDelay = false;
                    Singleton<GoogleAnalyticsController>.Instance.LogTiming("Start_length", Singleton<GoogleAnalyticsController>.Instance.startGameDelayTimeCounter, RoomManager.GetRoom().bean.deviceNo, RoomManager.GetRoom().bean.name);
                }
                Singleton<GoogleAnalyticsController>.Instance.checkPlayGameTime = true;
                break;
            case EMPlayState.EMPLAY_RESULT_WAITTING: //遊戲結果等等中
                timeObject.SetActive(false);
                controlHolder.SetActive(false);
                detailHolder.SetActive(true);
                break;
            case EMPlayState.EMPLAY_RESULT_WIN: //遊戲結果贏了
                timeObject.SetActive(false);

                targetBackGO.SetActive(true);
                resultHolder.SetActive(true);
                controlHolder.SetActive(false);
                detailHolder.SetActive(true);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing without a user id or when the room is already connected. The outcome arrives
    /// through connectSuccessCallback or connectFailedCallback.
    /// </summary>
    public void EnterRoom()
    {
        if (string.IsNullOrEmpty(UserManager.GetUser().userId))
        {
            return;
        }

        if (RoomManager.GetRoom().isConnected == true)
        {
            return;
        }

        RoomManager.Connect();

        AppsFlyerHandler.EnterMachine(RoomManager.GetRoom().bean.deviceNo);
    }

    /// <summary>
    /// Relies on enum order: every state at or after CONNECTED counts as ready, provided the video
    /// is ready.
    /// </summary>
    public bool GetReady()
    {
        if (VideoManager.GetVideo().isReady && UserManager.GetUser().playState >= EMPlayState.EMPLAY_CONNECTED)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Disconnects only when the state is CONNECTED or lower by enum order; any later state keeps
    /// the connection.
    /// </summary>
    public void ExistRoom()
    {
        if (UserManager.GetUser().playState > EMPlayState.EMPLAY_CONNECTED)
        {
            return;
        }

        RoomManager.DisConnect();
    }

    /// <summary>
    /// Inside the token check, states outside CONNECTED through RESULT_WIN (by enum order) are
    /// ignored. READY_START starts the game and clears the countdown so UpdateTime stops it. Any
    /// other allowed state books a queue place.
    /// </summary>
    public void StartGame()
    {
        CheckToken(() =>
        {
            if (UserManager.GetUser().playState < EMPlayState.EMPLAY_CONNECTED ||
                 UserManager.GetUser().playState > EMPlayState.EMPLAY_RESULT_WIN)
            {
                return;
            }

            if (UserManager.GetUser().playState == EMPlayState.EMPLAY_READY_START)
            {
                RoomManager.StartGame(UserManager.GetUser().accessToken, UserManager.GetUser().playId);
                SetCountDown(0);

                AppsFlyerHandler.InsertCoin(RoomManager.GetRoom().bean.deviceNo, inCoinTime.ToString());
                Dictionary<string, string> dictParamInsertCoin = new Dictionary<string, string>();
                dictParamInsertCoin.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
                dictParamInsertCoin.Add("InCoinTime", inCoinTime.ToString());
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("Insert_coin", dictParamInsertCoin);

                if (Singleton<GoogleAnalyticsController>.Instance.checkQueueTime)
                {
                    Singleton<GoogleAnalyticsController>.Instance.checkQueueTime = false;
                    Singleton<GoogleAnalyticsController>.Instance.LogTiming("Queue_time", Singleton<GoogleAnalyticsController>.Instance.queueTimeCounter, RoomManager.GetRoom().bean.deviceNo, RoomManager.GetRoom().bean.name);
                }

                // The catch counter restarts, so DownClaw's first-catch and second-catch events
                // count from this game.
                Singleton<GoogleAnalyticsController>.Instance.catchNumber = 0;
                Singleton<GoogleAnalyticsController>.Instance.checkStartGameDelay = true;
            }
            else
            {
                // The position shows "-" until Handle_DeviceStatisticsCallback supplies the real
                // count.
                textReserversFront.text = string.Format(LocalizationManager.GetTermTranslation("RoomQueuingPosition"), "-");

                RoomManager.Booking();

                AppsFlyerHandler.QueueUp(RoomManager.GetRoom().bean.deviceNo);
                Dictionary<string, string> dictParamQueueup = new Dictionary<string, string>();
                dictParamQueueup.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("Queue_up", dictParamQueueup);
                Singleton<GoogleAnalyticsController>.Instance.checkQueueTime = true;
            }
        });
    }

    /// <summary>
    /// The int must be a valid EMLiveGameControl value; it comes from the joystick direction.
    /// </summary>
    public void SendControl(int direction)
    {
        RoomManager.GameControl((EMLiveGameControl)direction);
    }

    /// <summary>
    /// Sends the drop and arms a 25 s result time-out. catchNumber counts drops since the last
    /// StartGame: the first drop logs Catch_time and, once, the game length; the second logs
    /// Catch_manual when isCatchManual is set.
    /// </summary>
    public void DownClaw()
    {
        RoomManager.DownClaw();

        SetDownClawTimeOut(25);

        AppsFlyerHandler.CatchTime(downClawTime.ToString(), RoomManager.GetRoom().bean.deviceNo);
        AppsFlyerHandler.CatchManual(RoomManager.GetRoom().bean.deviceNo);

        Singleton<GoogleAnalyticsController>.Instance.catchNumber += 1;

        if (Singleton<GoogleAnalyticsController>.Instance.catchNumber == 1)
        {
            Dictionary<string, string> dictParamDownClawTime = new Dictionary<string, string>();
            dictParamDownClawTime.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
            dictParamDownClawTime.Add("DownClawTime", downClawTime.ToString());
            Singleton<GoogleAnalyticsController>.Instance.LogEvent("Catch_time", dictParamDownClawTime);

            if (Singleton<GoogleAnalyticsController>.Instance.checkPlayGameTime)
            {
                Singleton<GoogleAnalyticsController>.Instance.checkPlayGameTime = false;
                Singleton<GoogleAnalyticsController>.Instance.LogTiming("Game_length", Singleton<GoogleAnalyticsController>.Instance.playGameTimeCounter, RoomManager.GetRoom().bean.deviceNo, RoomManager.GetRoom().bean.name);
            }
        }

        if (Singleton<GoogleAnalyticsController>.Instance.catchNumber == 2 && Singleton<GoogleAnalyticsController>.Instance.isCatchManual)
        {
            Dictionary<string, string> dictParamManual = new Dictionary<string, string>();
            dictParamManual.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
            dictParamManual.Add("ProductName", RoomManager.GetRoom().bean.name);
            Singleton<GoogleAnalyticsController>.Instance.LogEvent("Catch_manual", dictParamManual);
        }
    }

    /// <summary>
    /// The queue position reported is the room's reserverFront at call time. Clearing
    /// checkQueueTime stops a later Queue_time timing for this booking.
    /// </summary>
    public void CancelBooking()
    {
        RoomManager.CancelBooking();

        AppsFlyerHandler.QueueCancel(RoomManager.GetRoom().reserverFront.ToString());

        Dictionary<string, string> dictParamQueueCancel = new Dictionary<string, string>();
        dictParamQueueCancel.Add("QueueOrder", RoomManager.GetRoom().reserverFront.ToString());
        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Queue_cancel", dictParamQueueCancel);
        Singleton<GoogleAnalyticsController>.Instance.checkQueueTime = false;
    }

    public void CancelReadyStartGame()
    {
        RoomManager.CancelReadyStartGame();
    }

    /// <summary>
    /// In READY_START, if the room's hasDelayTime is false, the server is asked to extend the
    /// countdown, and its success handler opens the recharge scene. In every other case the
    /// recharge scene opens directly after the video closes.
    /// </summary>
    public void Recharge()
    {
        CheckToken(() =>
        {
            if (UserManager.GetUser().playState == EMPlayState.EMPLAY_READY_START && RoomManager.GetRoom().hasDelayTime == false)
            {
                RoomManager.DelayReadyStartGame();
            }
            else
            {
                needRelease = false;
                VideoManager.CloseVideo();
                Dictionary<string, string> dictParam = new Dictionary<string, string>();
                dictParam.Add("EnterPaymentSource", "ingame");
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("IAP_shop", dictParam);
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
            }
        });
    }

    /// <summary>
    /// TokenManager gets two callbacks. The first runs action only on success and skips a null
    /// action. The second, on true, refreshes the balance, enters the room, re-enables start when
    /// partnerId is empty and refetches product data. On false, the second callback just re-enables
    /// start.
    /// </summary>
    public void CheckToken(System.Action action)
    {
        TokenManager.CheckToken(
            null,
            (result, errorInfo) =>
            {
                if (result == true)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
                else
                {
                    Debug.Log("CheckToken : fail");
                }
            },

            (result) =>
            {
                if (result == true)
                {
                    textMCoinNumber.text = UserManager.GetUser().mCoin.ToString();
                    EnterRoom();

                    if(string.IsNullOrEmpty(UserManager.GetUser().partnerId))
                    {
                        imageStartGame.GetComponent<Button>().interactable = true;
                    }

                    ProductManager.GetRoomProduct(null, (success, error) =>
                    {
                        if (success)
                        {
                            UpdateDiscountContent();
                            imageStartGame.GetComponent<Button>().interactable = true;
                        }
                    });
                }
                else
                {
                    imageStartGame.GetComponent<Button>().interactable = true;
                }
            },

            string.Empty);
    }

    /// <summary>
    /// Reports that an insert-coin or play-again window ran out, for this device.
    /// </summary>
    public void InsertCoinExpire()
    {
        AppsFlyerHandler.InsertCoinExpire(RoomManager.GetRoom().bean.deviceNo);
        Dictionary<string, string> dictParam = new Dictionary<string, string>();
        dictParam.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Insert_coin_expire", dictParam);
    }

    /// <summary>
    /// Reports a full queue for this device; ErrorCodeSwitcher calls it for ROOM_RESERVE_FULL.
    /// </summary>
    public void QueueFull()
    {
        AppsFlyerHandler.QueueFull(RoomManager.GetRoom().bean.deviceNo);
        Dictionary<string, string> dictParam = new Dictionary<string, string>();
        dictParam.Add("DeviceNumber", RoomManager.GetRoom().bean.deviceNo);
        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Queue_full", dictParam);
    }

    /// <summary>
    /// Maps error codes to popups. Only a full queue and insufficient coin re-enable the start
    /// button. The 30003 popup leaves the room through Back when its button is pressed. SUCCESS and
    /// unlisted codes do nothing.
    /// </summary>
    void ErrorCodeSwitcher(int errorCode)
    {
        switch ((EMErrorCode)errorCode)
        {
            case EMErrorCode.SUCCESS:
                break;

            case EMErrorCode.ROOM_RESERVE_FULL: // 排隊已滿
                SetStartButtonStatus(true);
                ConfirmPopUp(LocalizationManager.GetTermTranslation("RoomBookingFullTitle"), LocalizationManager.GetTermTranslation("RoomBookingFullMsg"), LocalizationManager.GetTermTranslation("Close"));
                QueueFull();
                break;

            case EMErrorCode.USER_NOT_ENOUGHT_COIN: //用戶餘額不足
                SetStartButtonStatus(true);
                ConfirmPopUp(LocalizationManager.GetTermTranslation("RoomUserInsuffientMCoinTitle"), LocalizationManager.GetTermTranslation("RoomUserInsuffientMCoinMsg"), LocalizationManager.GetTermTranslation("Close"));
                break;

            case EMErrorCode.SERVER_ERROR_30003:
                ConfirmPopUp(LocalizationManager.GetTermTranslation("RoomRepairing"), LocalizationManager.GetTermTranslation("serverErrorCode_30003"), LocalizationManager.GetTermTranslation("Close"), (PopupView popup, Button button) =>
                {
                    Back();
                });
                break;

            case EMErrorCode.SERVER_ERROR_80050:
                ConfirmPopUp(LocalizationManager.GetTermTranslation("commonErrorTitle"), LocalizationManager.GetTermTranslation("commonErrorMsg"), LocalizationManager.GetTermTranslation("Back"));
                break;

            case EMErrorCode.VIDEO_CONNECT_ERROR:
                ConfirmPopUp(LocalizationManager.GetTermTranslation("videoConnectionErrorTitle"), LocalizationManager.GetTermTranslation("videoConnectionErrorMsg"), LocalizationManager.GetTermTranslation("Back"));
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// The result is cast with as, so it is null unless OpenPopup returns a ConfirmPopupView for
    /// this type. The callback defaults to null, which leaves onButtonClick unset.
    /// </summary>
    void ConfirmPopUp(string title, string message, string buttonText, Action<PopupView, Button> callback = null)
    {
        var popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
        popup.title = title;
        popup.message = message;
        popup.buttonText = buttonText;
        popup.onButtonClick = callback;
    }

    /// <summary>
    /// Same pattern as ConfirmPopUp. The handler receives the pressed button, and callers tell Yes
    /// from No by its name, ButtonYes or ButtonNo.
    /// </summary>
    void YesNoPopUp(string title, string message, string YesButtonText, string NoButtonText, Action<PopupView, Button> function)
    {
        var popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.YesNoPopup) as YesNoPopupView;
        popup.title = title;
        popup.message = message;
        popup.yesButtonText = YesButtonText;
        popup.noButtonText = NoButtonText;
        popup.onButtonClick = function;
    }
}
