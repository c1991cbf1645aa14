/*
 * Keeps the client-side state of one game room and passes server results about it to listeners
 * through events. Each step of a play session pairs a Check method with a Callback method. The
 * Check method tests preconditions in order and returns the first failing EMErrorCode, or SUCCESS.
 * The network side calls the Callback method with a result code, where 0 means success, and it
 * raises the matching success or failure event. Events with no subscribers are skipped. Only the
 * connection flag, the cached viewer and reserver counts and the ready-start countdown keep state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class Room
{
    /// <summary>
    /// DeviceStatisticsCallback overwrites this and the two counts below. CheckCanBooking also uses
    /// reserver to enforce the booking limit.
    /// </summary>
    public int viewer = 0;

    public int reserver = 0;

    public int reserverFront = 0;

    public Product bean;
    /// <summary>
    /// CheckDelayReadyStartGameCallback reads this to refuse a second delay. Nothing in this class
    /// sets it.
    /// </summary>
    public bool hasDelayTime;//是否有延长备抓时间
    /// <summary>
    /// Set only by ReadyStartGameCallback when no listener is attached, and reset to 0 when one is.
    /// </summary>
    public double countDownTimeStamp = 0;//倒计时时间戳
    public double downClawTimeStamp = 0;//下爪时间戳
    public bool isConnected;
    public Room()
    {

    }
    /// <summary>
    /// Falls back to "-1" while bean is unset, so callers always get a non-null id string.
    /// </summary>
    public string roomId
    {
        get
        {
            if (bean != null)
            {
                return string.Format("{0}", bean.id);
            }
            return "-1";
        }
    }


    #region 进入房间

    public delegate void RoomVoidDelegate();

    public delegate void RoomErrorCodeDelegate(int errorCode);

    public event RoomVoidDelegate connectSuccessCallback;

    public event RoomErrorCodeDelegate connectFailedCallback;

    /// <summary>
    /// Code 0 marks the room connected. Any other code clears isConnected and is passed unchanged
    /// to the failure listeners.
    /// </summary>
    public void ConnectCallback(int code)
    {
        LogHelper.Info($"code = {code}");
        if (code == 0)
        {
            isConnected = true;
            if (connectSuccessCallback != null)
            {
                connectSuccessCallback();
            }
        }
        else
        {
            isConnected = false;
            if (connectFailedCallback != null)
            {
                connectFailedCallback(code);
            }
        }
    }

    #endregion 

    #region 离开房间

    public EMErrorCode CheckCanLeaveRoom()
    {
        if (UserManager.GetUser().playing)
        {
            return EMErrorCode.USER_PLAYING;
        }
        return EMErrorCode.SUCCESS;
    }

    #endregion

    #region 进入娃娃机

    public event RoomVoidDelegate connectDeviceSuccessCallback;

    public event RoomErrorCodeDelegate connectDeviceFailedCallback;

    /// <summary>
    /// Login is checked before bean, so bean may be null only when hasLogin is false. Otherwise
    /// reading bean.status requires bean to be set.
    /// </summary>
    public EMErrorCode CheckCanConnectDevice(bool hasLogin)
    {
        if (!hasLogin)
        {
            return EMErrorCode.USER_NOT_LOGIN;
        }
        if (bean.status == "ABNORMAL")
        {
            return EMErrorCode.ROOM_STATE_ERROR;
        }
        return EMErrorCode.SUCCESS;
    }

    public void ConnectDeviceCallback(int code)
    {
        if (code == 0)
        {
            if (connectDeviceSuccessCallback != null)
            {
                connectDeviceSuccessCallback();
            }
        }
        else
        {
            if (connectDeviceFailedCallback != null)
            {
                connectDeviceFailedCallback(code);
            }
        }
    }
    #endregion

    #region 预约

    public event RoomVoidDelegate bookingSuccessCallback;

    public event RoomErrorCodeDelegate bookingFailedCallback;


    /// <summary>
    /// Checks run in order and the first failure wins: an ABNORMAL room, then five or more
    /// reservers, then a balance below bean.price. For example, reserver 5 with enough coin still
    /// returns ROOM_RESERVE_FULL.
    /// </summary>
    public EMErrorCode CheckCanBooking(long mCoin)
    {
        if (bean.status == "ABNORMAL")
        {
            return EMErrorCode.ROOM_STATE_ERROR;
        }
        if (reserver >= 5)
        {
            return EMErrorCode.ROOM_RESERVE_FULL;
        }
        if (mCoin < bean.price)
        {
            return EMErrorCode.USER_NOT_ENOUGHT_COIN;
        }
        return EMErrorCode.SUCCESS;
    }

    public void BookingCallback(int code)
    {
        if (code == 0)
        {
            if (bookingSuccessCallback != null)
            {
                bookingSuccessCallback();
            }
        }
        else
        {
            if (bookingFailedCallback != null)
            {
                bookingFailedCallback(code);
            }
        }
    }


    #endregion

    #region 取消预约

    /// <summary>
    /// Only the CONNECTED and READY_START states are refused. Every other state, including
    /// EMPLAY_NULL, passes.
    /// </summary>
    public EMErrorCode CheckCanCancelBooking(EMPlayState state)
    {
        if (state == EMPlayState.EMPLAY_CONNECTED)
        {
            return EMErrorCode.USER_NOT_BOOKING;
        }
        if (state == EMPlayState.EMPLAY_READY_START)
        {
            return EMErrorCode.USER_READY_START_GAME;
        }
        return EMErrorCode.SUCCESS;
    }

    public event RoomErrorCodeDelegate cancelBookingCallback;

    /// <summary>
    /// Unlike the other callbacks, success and failure share one event, so listeners must test the
    /// code themselves.
    /// </summary>
    public void CancelBookingCallback(int code)
    {
        LogHelper.Info($"CancelBookingCallback code = {code}");
        if (cancelBookingCallback != null)
        {
            cancelBookingCallback(code);
        }
    }
    #endregion

    #region 准备开始游戏

    public delegate void ReadyStartGameSuccessDelegate(int time);

    public event ReadyStartGameSuccessDelegate readyStartGameCallback;

    /// <summary>
    /// Ignores the code argument. With a listener attached, the countdown is cleared and the
    /// listener gets time. Without one, a deadline is stored instead: time 10 stores
    /// DateTimeHelper.TimeStamp() plus 10000.
    /// </summary>
    public void ReadyStartGameCallback(int code, int time)
    {
        if(readyStartGameCallback!=null)
        {
            countDownTimeStamp = 0;
            readyStartGameCallback(time);
        }
        else
        {
            countDownTimeStamp = DateTimeHelper.TimeStamp() + time * 1000;
        }
    }

    #endregion

    #region 取消准备开始游戏

    public EMErrorCode CheckCancelReadyStartGameCallback(EMPlayState state)
    {
        if (state != EMPlayState.EMPLAY_READY_START)
        {
            return EMErrorCode.USER_NOT_READY_START_GAME;
        }
        return EMErrorCode.SUCCESS;
    }

    public event RoomErrorCodeDelegate cancelReadyStartGameCallback;

    public void CancelReadyStartGameCallback(int code)
    {
        if (cancelReadyStartGameCallback != null)
        {
            cancelReadyStartGameCallback(code);
        }
    }

    #endregion

    #region 延长准备时间

    /// <summary>
    /// Requires the READY_START state first, then refuses the delay when hasDelayTime is already
    /// set.
    /// </summary>
    public EMErrorCode CheckDelayReadyStartGameCallback(EMPlayState state)
    {
        if (state != EMPlayState.EMPLAY_READY_START)
        {
            return EMErrorCode.USER_NOT_READY_START_GAME;
        }
        if (hasDelayTime)
        {
            return EMErrorCode.USER_READY_START_GAME_MULTI_DELAY;
        }
        return EMErrorCode.SUCCESS;
    }

    public delegate void DelayReadyStartGameSuccessDelegate(int time);

    public event DelayReadyStartGameSuccessDelegate delayReadyStartGameSuccessCallback;

    public event RoomErrorCodeDelegate delayReadyStartGameFailedCallback;

    public void DelayReadyStartGameCallback(int code, int time)
    {
        if (code == 0)
        {
            if (delayReadyStartGameSuccessCallback != null)
            {
                delayReadyStartGameSuccessCallback(time);
            }
        }
        else
        {
            LogHelper.Info($"DelayReadyStartGame code = {code}");
            if (delayReadyStartGameFailedCallback != null)
            {
                delayReadyStartGameFailedCallback(code);
            }
        }
    }

    #endregion

    #region 开始游戏

    /// <summary>
    /// The video must be connected before anything else is checked. The coin test uses
    /// bean.discountPrice, not the bean.price that CheckCanBooking compares against.
    /// </summary>
    public EMErrorCode CheckCanStartGame(EMPlayState state, long mCoin, EMVideoStatus videoStatus)
    {
        if (videoStatus != EMVideoStatus.EMVideoConnected)
        {
            return EMErrorCode.VIDEO_CONNECT_ERROR;
        }
        if (bean.status.Equals("ABNORMAL"))
        {
            return EMErrorCode.ROOM_STATE_ERROR;
        }
        if (state != EMPlayState.EMPLAY_READY_START)
        {
            return EMErrorCode.USER_NOT_READY_START_GAME;
        }
        if (mCoin < bean.discountPrice)
        {
            return EMErrorCode.USER_NOT_ENOUGHT_COIN;
        }
        return EMErrorCode.SUCCESS;
    }

    public delegate void StartGameSuccessDelegate(int time);

    public event StartGameSuccessDelegate startGameSuccessCallback;

    public event RoomErrorCodeDelegate startGameFailedCallback;

    public void StartGameCallback(int code, int time)
    {
        if (code == 0)
        {
            if (startGameSuccessCallback != null)
            {
                startGameSuccessCallback(time);
            }
        }
        else
        {
            LogHelper.Info($"StartGameCallback code = {code}");
            if (startGameFailedCallback != null)
            {
                startGameFailedCallback(code);
            }
        }
    }

    #endregion

    #region 下爪

    /// <summary>
    /// Relies on the numeric order of EMPlayState. Any state from EMPLAY_PLAYING up to, but not
    /// including, EMPLAY_DOWN_COMPLETED allows a claw drop.
    /// </summary>
    public EMErrorCode CheckCanDownClaw(EMPlayState state)
    {
        if (state >= EMPlayState.EMPLAY_PLAYING && state < EMPlayState.EMPLAY_DOWN_COMPLETED)
        {
            return EMErrorCode.SUCCESS;
        }
        return EMErrorCode.USER_NOT_PLAYING;
    }

    public event RoomVoidDelegate downClawSuccessCallback;

    public event RoomErrorCodeDelegate downClawFailedCallback;

    public void DownClawCallback(int code)
    {
        if (code == 0)
        {
            if (downClawSuccessCallback != null)
            {
                downClawSuccessCallback();
            }
        }
        else
        {
            if (downClawFailedCallback != null)
            {
                downClawFailedCallback(code);
            }
        }
    }

    #endregion

    #region 获得奖励

    public delegate void WinPrizeDelegate(bool result);

    public event WinPrizeDelegate winPrizeCallback;

    /// <summary>
    /// Ignores the code argument. Listeners receive only the result flag.
    /// </summary>
    public void WinPrizeCallback(int code, bool result)
    {
        if (winPrizeCallback != null)
        {
            winPrizeCallback(result);
        }
    }
    #endregion

    #region 娃娃机状态

    public delegate void DeviceStatisticsDelegate(int viewerNum, int reserverNum, bool state, int reserversFrontNum);

    public event DeviceStatisticsDelegate deviceStatisticsCallback;

    /// <summary>
    /// The counts are stored before listeners run, so a listener reading the fields sees the new
    /// values. The state flag is passed through without being stored.
    /// </summary>
    public void DeviceStatisticsCallback(int viewerNum, int reserverNum, bool state, int reserversFrontNum)
    {
        viewer = viewerNum;
        reserver = reserverNum;
        reserverFront = reserversFrontNum;
        if (deviceStatisticsCallback != null)
        {
            deviceStatisticsCallback(viewerNum, reserverNum, state, reserversFrontNum);
        }
    }

    #endregion

    #region 公共呼吸币数量

    public delegate void UserAccessAmountDelegate(long coin);

    public event UserAccessAmountDelegate userAccessAmountCallback;

    /// <summary>
    /// Only forwards the coin value. The room keeps no copy.
    /// </summary>
    public void UserAccessAmountCallback(long coin)
    {
        if (userAccessAmountCallback != null)
        {
            userAccessAmountCallback(coin);
        }
    }
	#endregion
}
