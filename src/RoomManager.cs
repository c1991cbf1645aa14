/*
 * Drives the player's side of a live claw game by pairing each outgoing game command with a
 * callback for its reply. Request methods first ask the shared Room whether the action is allowed.
 * Only then do they set loading and send the command through APIManager.SendCommand. When that
 * check fails, most of them pass the error code straight into the matching Room callback, so the
 * UI handles it the same way as a server error. Callback methods clear loading, hand the command
 * to APIManager.ReceiveCommand, move the user's playState according to errorCode, and then notify
 * the Room.
 */
using LiveGameSDK;
using UnityEngine;
using UnityEngine.UI;

public class RoomManager
{
    /// <summary>
    /// One flag is shared by every command: any request sets it and any callback clears it, so a
    /// reply to one command clears it even while another request is still outstanding.
    /// </summary>
    public static bool loading = false;
    private static Room _room;

    /// <summary>
    /// Creates the Room lazily, with a new Product in bean, and keeps it until Clean; the call
    /// after Clean builds a fresh Room, so earlier room state is gone.
    /// </summary>
    public static Room GetRoom()
    {
        if (null == _room)
        {
            _room = new Room();
            _room.bean = new Product();
        }
        return _room;
    }

    public static void Clean()
    {
        _room = null;
    }

    /// <summary> 连接游戏接口 </summary>
    public static void Connect()
    {
        loading = true;

        // This request runs no precheck and changes no playState; the player state only moves in
        // ConnectCallBack when the reply reports an error.
        ConnectCommand command = new ConnectCommand(HostManager.gameHost);
        APIManager.SendCommand(command);
    }

    public static void ConnectCallBack(ConnectCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // A nonzero code returns the player to CONNECTING; a successful connect leaves playState
        // as it was.
        if (command.errorCode != 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTING;
        }

        GetRoom().ConnectCallback(command.errorCode);
    }

    /// <summary> 断开游戏接口 </summary>
    public static EMErrorCode DisConnect()
    {
        // 检查玩家能否离开房间
        EMErrorCode checkError = GetRoom().CheckCanLeaveRoom();
        // Unlike ConnectDevice and Booking, a failed check here does not notify the Room; the
        // caller only gets the returned code.
        if(checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            // 创建协议类
            QuitCommand command = new QuitCommand();
            APIManager.SendCommand(command);

            // 玩家状态
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTING;
            // The state change is applied as soon as the quit is sent, without waiting for a
            // reply.
            GetRoom().isConnected = false;
        }

        return checkError;
    }


    public static void SyncTimeCallBack(SyncTimeCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }


    /// <summary> 链接游戏设备 </summary>
    /// <param name="deviceNumber"></param>
    public static EMErrorCode ConnectDevice(string deviceNumber, string userId)
    {
        // 检查机台状态和玩家状态
        EMErrorCode checkError = GetRoom().CheckCanConnectDevice(UserManager.hasLogin);
        // The check uses only the login flag; on failure the error is cast to int and given to the
        // same Room callback a server reply would reach.
        if(checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            ConnectDeviceCommand command = new ConnectDeviceCommand(deviceNumber, userId);
            APIManager.SendCommand(command);
        }
        else
        {
            GetRoom().ConnectDeviceCallback((int)checkError);
        }

        return checkError;
    }

    public static void ConnectDeviceCallBack(ConnectDeviceCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // Success moves the player to CONNECTED; any error returns them to CONNECTING.
        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
        }
        else
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTING;
        }

        GetRoom().ConnectDeviceCallback(command.errorCode);
    }


    /// <summary> 用户登录 </summary>
    public static void UserLoginCallBack(UserLoginCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }


    /// <summary> 预约 </summary>
    public static EMErrorCode Booking()
    {
        // 检查机台状态和玩家状态
        EMErrorCode checkError = GetRoom().CheckCanBooking(UserManager.GetUser().mCoin);
        // Booking is checked against the user's coin balance, which UserAccessAmountCallBack keeps
        // current.
        if (checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            BookingCommand command = new BookingCommand();
            APIManager.SendCommand(command);
        }
        else
        {
            GetRoom().BookingCallback((int)checkError);
        }

        return checkError;
    }

    public static void BookingCallBack(BookingCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // A failed booking drops the player back to CONNECTED rather than leaving the previous
        // state.
        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_BOOKING;
        }
        else
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
        }

        GetRoom().BookingCallback(command.errorCode);
    }


    /// <summary> 取消预约 </summary>
    public static EMErrorCode CancelBooking()
    {
        // 检查机台状态和玩家状态
        EMErrorCode checkError = GetRoom().CheckCanCancelBooking(UserManager.GetUser().playState);
        if(checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            CancelBookingCommand command = new CancelBookingCommand();
            APIManager.SendCommand(command);
        }
        else
        {
            GetRoom().CancelBookingCallback((int)checkError);
        }

        return checkError;
    }

    public static void CancelBookingCallBack(CancelBookingCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // Only a successful cancel changes playState; on error the player stays in whatever state
        // they were in.
        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
        }

        GetRoom().CancelBookingCallback(command.errorCode);
    }


    /// <summary> 预定游戏 </summary>
    public static void ReserveGame()
    {
        // This request runs no precheck and no state change; its callback only clears loading.
        loading = true;

        ReserveGameCommand command = new ReserveGameCommand();
        APIManager.SendCommand(command);
    }

    public static void ReserveGameCallBack(ReserveGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }


    /// <summary> 排队开始游戏 </summary>
    public static void ReadyStartGameCallBack(ReadyStartGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // Pushed when the player's turn comes up; on an error playState is left unchanged, but the
        // Room is still told along with the reply's time.
        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_READY_START;
        }

        GetRoom().ReadyStartGameCallback(command.errorCode, command.time);
    }


    /// <summary> 取消排队开始游戏 </summary>
    public static EMErrorCode CancelReadyStartGame()
    {
        // 检查机台状态和玩家状态
        EMErrorCode checkError = GetRoom().CheckCancelReadyStartGameCallback(UserManager.GetUser().playState);
        if (checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            CancelReadyStartGameCommand command = new CancelReadyStartGameCommand();
            APIManager.SendCommand(command);

            // The player is set back to CONNECTED right after sending, and the callback sets
            // CONNECTED again whatever errorCode the reply carries.
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
        }
        else
        {
            GetRoom().CancelReadyStartGameCallback((int)checkError);
        }

        return checkError;
    }

    public static void CancelReadyStartGameCallBack(CancelReadyStartGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;

        GetRoom().CancelReadyStartGameCallback(command.errorCode);
    }


    /// <summary> 延长准备游戏 </summary>
    public static EMErrorCode DelayReadyStartGame()
    {
        EMErrorCode checkError = GetRoom().CheckDelayReadyStartGameCallback(UserManager.GetUser().playState);
        if (checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            // Marked before sending so the Room can see a delay was requested; WinPrizeCallBack
            // clears it once the round's result arrives.
            GetRoom().hasDelayTime = true;

            DelayReadyStartGameCommand command = new DelayReadyStartGameCommand();
            APIManager.SendCommand(command);
        }
        else
        {
            // A rejected delay reports a time of 0 to the Room.
            GetRoom().DelayReadyStartGameCallback((int)checkError, 0);
        }

        return checkError;
    }

    public static void DelayReadyStartGameCallBack(DelayReadyStartGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        GetRoom().DelayReadyStartGameCallback(command.errorCode, command.time);
    }


    /// <summary> 开始游戏 </summary>
    public static EMErrorCode StartGame(string accessToken, string playId)
    {
        // The start check combines play state, coin balance and video status; passing it moves the
        // player to PLAY_WAITTING before the reply arrives.
        EMErrorCode checkError = GetRoom().CheckCanStartGame(UserManager.GetUser().playState, 
                                                             UserManager.GetUser().mCoin, 
                                                             VideoManager.GetVideo().status);
        if (checkError == EMErrorCode.SUCCESS)
        {
            loading = true;
            UserManager.GetUser().playState = EMPlayState.EMPLAY_PLAY_WAITTING;

            StartGameCommand command = new StartGameCommand(accessToken, playId);
            APIManager.SendCommand(command);
        }
        else
        {
            GetRoom().StartGameCallback((int)checkError, 0);
        }

        return checkError;
    }

    public static void StartGameCallBack(StartGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        if (command.errorCode == 0)
        {
            // 相同状态时，不能发送请求状态相同的回包
            if (UserManager.GetUser().playState == EMPlayState.EMPLAY_PLAYING)
            {
                // A success reply while already PLAYING returns early, so the Room callback is
                // skipped and does not fire twice for the same start.
                return;
            }
            UserManager.GetUser().playState = EMPlayState.EMPLAY_PLAYING;
        }
        else 
        {
            // A failed start returns the player to CONNECTED and not to the waiting state set in
            // StartGame.
            UserManager.GetUser().playState = EMPlayState.EMPLAY_CONNECTED;
        }
        GetRoom().StartGameCallback(command.errorCode, command.time);
    }


    /// <summary> 爪机力度 </summary>
    public static void ClawPower(int power)
    {
        loading = true;

        // This request runs no precheck and no state change.
        ClawPowerCommand command = new ClawPowerCommand(power);
        APIManager.SendCommand(command);
    }

    public static void ClawPowerCallBack(ClawPowerCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }


    /// <summary> 下爪 </summary>
    public static EMErrorCode DownClaw()
    {
        EMErrorCode checkError = GetRoom().CheckCanDownClaw(UserManager.GetUser().playState);
        if(checkError == EMErrorCode.SUCCESS)
        {
            loading = true;

            DownClawCommand command = new DownClawCommand();
            APIManager.SendCommand(command);

            // On a passed check the player moves to RESULT_WAITTING immediately; a failed check
            // does not notify the Room.
            UserManager.GetUser().playState = EMPlayState.EMPLAY_RESULT_WAITTING;
        }
        return checkError;
    }

    public static void DownClawCallBack(DownClawCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // A failed reply leaves playState at RESULT_WAITTING, as set when the claw was sent down.
        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_RESULT_WAITTING;
        }
        GetRoom().DownClawCallback(command.errorCode);
    }


    /// <summary> 中奖 </summary>
    public static void WinPrizeCallBack(WinPrizeCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        if (command.errorCode == 0)
        {
            UserManager.GetUser().playState = EMPlayState.EMPLAY_RESULT_WIN;
        }
        else
        {
            // An error in the result moves the player to READY_START rather than CONNECTED.
            UserManager.GetUser().playState = EMPlayState.EMPLAY_READY_START;
        }

        // Cleared on both outcomes so the next round's delay check starts from no delay used.
        GetRoom().hasDelayTime = false;

        GetRoom().WinPrizeCallback(command.errorCode, command.isWin);
    }


    /// <summary> 心跳 </summary>
    public static void HeartBeatCallBack(HeartBeatCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }



    /// <summary> 取消游戏 </summary>
    public static void CancelGameCallBack(CancelGameCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);
    }



    /// <summary> 机台统计推送 </summary>
    public static void DeviceStatisticsCallBack(DeviceStatisticsCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // Forwards the four statistics unchanged; playState is not touched by this push.
        GetRoom().DeviceStatisticsCallback(command.viewers,
                                            command.reservers,
                                            command.state,
                                            command.reserversFront);
    }


    /// <summary> 用户金币统计推送 </summary>
    public static void UserAccessAmountCallBack(UserAccessAmountCommand command)
    {
        loading = false;

        APIManager.ReceiveCommand(command);

        // The balance is stored on the user before the Room is told, so later Booking and
        // StartGame checks see the new coin count.
        UserManager.GetUser().mCoin = command.coin;

        GetRoom().UserAccessAmountCallback(command.coin);
    }

    public static void GameControl(LiveGameSDK.LiveGameEnums.EMLiveGameControl controlType)
    {
        // Control messages go through APIManager.SendControl and leave loading untouched, so they
        // can be sent while another command is pending.
        ControlCommand command = new ControlCommand(controlType);
        APIManager.SendControl(command);
    }
}
