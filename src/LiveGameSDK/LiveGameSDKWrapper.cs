/*
 * Declares the command strings and enums of a claw-machine game's socket protocol, and binds the
 * native libLiveGameSDK.so library through P/Invoke. The video functions open an RTMP stream for
 * an id and channel, close it, or swap channels, and report progress through callback delegates.
 * The gameproto functions register one message callback, send command/data/code/version messages
 * or control inputs, and unregister. The constants and enums are plain values that the native
 * calls and callbacks do not reference directly.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

//导入LiveSDK

namespace LiveGameSDK
{
    /// <summary>
    /// Command names as they appear on the wire. A request is paired with an _ACK reply where one
    /// exists. QUIT, SYNC_TIME and the direction words have no reply. READY_START_GAME_ACK,
    /// CANCEL_GAME_ACK, DEVICE_STATISTICS_ACK and USER_ACCESS_AMOUNT_ACK have no request constant.
    /// </summary>
    public class LiveGameConst
    {
	    public const string kLiveGameSocketMsgConnect = "CONNECT";
		public const string kLiveGameSocketMsgConnectAck = "CONNECT_ACK";
    
    	public const string kLiveGameSocketMsgQuitGame = "QUIT";
    
    	public const string kLiveGameSocketMsgSyncTime = "SYNC_TIME";
    
    	public const string kLiveGameSocketMsgConnectDevice = "CONNECT_DEVICE";
		public const string kLiveGameSocketMsgConnectDeviceAck = "CONNECT_DEVICE_ACK";
    
		public const string kLiveGameSocketMsgUserLogin = "USER_LOGIN";
		public const string kLiveGameSocketMsgUserLoginAck = "USER_LOGIN_ACK";
		public const string kLiveGameSocketMsgBooking = "BOOKING";
		public const string kLiveGameSocketMsgBookingAck = "BOOKING_ACK";

		public const string kLiveGameSocketMsgCancelBooking = "CANCEL_BOOKING";
		public const string kLiveGameSocketMsgCancelBookingAck = "CANCEL_BOOKING_ACK";

		public const string kLiveGameSocketMsgReserveGame = "RESERVE_GAME";
		public const string kLiveGameSocketMsgReserveGameAck = "RESERVE_GAME_ACK";

		/// <summary>
		/// Only the server side exists here: the list below calls it the reply saying the game is
		/// about to start, and the client answers with cancel or delay.
		/// </summary>
		public const string kLiveGameSocketMsgReadyStartGameAck = "READY_START_GAME_ACK";

		public const string kLiveGameSocketMsgCancelReadyStartGame = "CANCEL_READY_START_GAME";
		public const string kLiveGameSocketMsgCancelReadyStartGameAck = "CANCEL_READY_START_GAME_ACK";

		public const string kLiveGameSocketMsgDelayReadyStartGame = "DELAY_READY_START_GAME";
		public const string kLiveGameSocketMsgDelayReadyStartGameAck = "DELAY_READY_START_GAME_ACK";

		public const string kLiveGameSocketMsgStartGame = "START_GAME";
		public const string kLiveGameSocketMsgStartGameAck = "START_GAME_ACK";
	
    	public const string kLiveGameSocketMsgControlDevice = "CONTROL_DEVICE";
    	public const string kLiveGameSocketMsgControlDeviceAck = "CONTROL_DEVICE_ACK";
    
    	/// <summary>
    	/// The listing below files these direction words under CONTROL_DEVICE, so they act as
    	/// values within that command rather than as commands with their own reply.
    	/// </summary>
    	public const string kLiveGameSocketMsgControlUp = "UP";
    	public const string kLiveGameSocketMsgControlDown = "DOWN";
    	public const string kLiveGameSocketMsgControlLeft = "LEFT";
    	public const string kLiveGameSocketMsgControlRight = "RIGHT";
    
    	public const string kLiveGameSocketMsgControlUpLeft = "UP_LEFT";
    	public const string kLiveGameSocketMsgControlUpRight = "UP_RIGHT";
    	public const string kLiveGameSocketMsgControlDownLeft = "DOWN_LEFT";
    	public const string kLiveGameSocketMsgControlDownRight = "DOWN_RIGHT";
    
    	/// <summary>
    	/// CLAW_POWER sets the grip strength. DOWN_CLAW is the separate drop-the-claw action, and
    	/// each has its own reply.
    	/// </summary>
    	public const string kLiveGameSocketMsgClawPower = "CLAW_POWER";
    	public const string kLiveGameSocketMsgClawPowerAck = "CLAW_POWER_ACK";
    	public const string kLiveGameSocketMsgControlDownClaw = "DOWN_CLAW";
    	public const string kLiveGameSocketMsgControlDownClawAck = "DOWN_CLAW_ACK";
    
    	public const string kLiveGameSocketMsgWinPrize = "WIN_PRIZE";
    	public const string kLiveGameSocketMsgWinPrizeAck = "WIN_PRIZE_ACK";
    
		public const string kLiveGameSocketMsgHeartBeat = "HEARTBEAT";
		public const string kLiveGameSocketMsgHeartBeatAck = "HEARTBEAT_ACK";

		public const string kLiveGameSocketMsgCancelGameAck = "CANCEL_GAME_ACK";
    	public const string kLiveGameSocketMsgDeviceStatisticAck = "DEVICE_STATISTICS_ACK";
    	public const string kLiveGameSocketMsgUserAccessAmountAck = "USER_ACCESS_AMOUNT_ACK";
    };
    
    public class LiveGameEnums
    {
        /*
	    1. Common 
		 	CONNECT	客户端发出连接请求
		 	CONNECT_ACK	服务器回复连接请求
		 	QUIT	客户端发出退出请求
		 2.SYNC_TIME 
		 	SYNC_TIME	客户端发出同步时间请求
		 3.CONNECT_DEVICE
		 	CONNECT_DEVICE	客户端发出设备连接请求
		 	CONNECT_DEVICE_ACK	服务器回复设备连接请求
		 4.USER_LOGIN
		 	USER_LOGIN	ice客户端发出用户登录请求
		 	USER_LOGIN_ACK	服务器回复用户登录请求
		 5. BOOKING
		 	BOOKING	客户端发出预约
		 	BOOKING_ACK	服务器回复预约请求
		 	CANCEL_BOOKING	客户端发出取消预约
		 	CANCEL_BOOKING_ACK	服务器回复取消预约
		 6. RESERVE_GAME
		 	RESERVE_GAME	客户端发出获取游戏占用状态
		 	RESERVE_GAME_ACK	服务器回复获取游戏占用状态
		 7. READY_START_GAME
		 	READY_START_GAME_ACK	服务器回复游戏将要开始
		 	CANCEL_READY_START_GAME	客户端发出不开始游戏
		 	CANCEL_READY_START_GAME_ACK	服务器回复不开始游戏
		 	DELAY_READY_START_GAME	客户端发出延迟开始游戏
		 	DELAY_READY_START_GAME_ACK	服务器回复延迟游戏时间
		 8. START_GAME
		 9. START_GAME	客户端发出开始游戏
		 10. START_GAME_ACK	服务器回复开始游戏
		 11. CONTROL_DEVICE
		 	CONTROL_DEVICE	客户端发出控制游戏设备
		 	CONTROL_DEVICE_ACK	服务器回复控制游戏设备
		 	UP	上
		 	DOWN	下
		 	LEFT	左
		 	RIGHT	右
		 	UP_LEFT	上左
		 	UP_RIGHT	上右
		 	DOWN_LEFT	下左
		 	DOWN_RIGHT	下右
		 12. CLAW_POWER
		 	CLAW_POWER	客户端发出设置抓力
		 	CLAW_POWER_ACK	服务器回复设置抓力
		 	DOWN_CLAW	夹爪下降
		 	DOWN_CLAW_ACK	夹爪下降响应
		 13. WIN_PRIZE
		 	WIN_PRIZE	客户端发出获取奖品
		 	WIN_PRIZE_ACK	服务器回复获取奖品
		 14. CANCEL_GAME_ACK	服务器取消游戏
		 15. DEVICE_STATISTICS_ACK	服务器统计机台信息
		 16. USER_ACCESS_AMOUNT_ACK	服务器统计用户使用情况
         */ 
             
        public enum EMLiveGameErrorCode {
        /// <summary>
        /// The error codes are explicit: 0 is unknown, 5001 is a socket connection error during
        /// play, and 5002 is a play timeout.
        /// </summary>
        EMLiveGameUnknowError = 0,
        EMLiveGameSocketMsgConnectError = 5001, //游戏过程中Socket链接未知
        EMLiveGameSocketMsgTimeOut = 5002, //游戏过程超时
    	}
    
    	/// <summary>
    	/// The values are implicit and run from Unknown = 0 up to UserAccessAmount = 18, so
    	/// inserting or moving a member renumbers every member after it. The order differs from
    	/// LiveGameConst; for example, HeartBeat is 4.
    	/// </summary>
    	public enum EMLiveGameMessageAck 
    	{
		 EMLiveGameMessageAckUnknown = 0,
         EMLiveGameMessageAckConnect,
         EMLiveGameMessageAckQuit,
         EMLiveGameMessageAckSyncTime,
         EMLiveGameMessageAckHeartBeat,//心跳回复
         EMLiveGameMessageAckConnectDevice, 
         EMLiveGameMessageAckUserLogin,
         EMLiveGameMessageAckBooking, //预约
         EMLiveGameMessageAckCancelBooking, //取消预约
         EMLiveGameMessageAckReserveGame,
         EMLiveGameMessageAckReadyStartGame, //进入倒计时准备阶段
         EMLiveGameMessageAckStartGame,
         EMLiveGameMessageAckControlDevice, //控制游戏机
         EMLiveGameMessageAckDownClaw, //落爪
         EMLiveGameMessageAckClawPower,  //调整Claw 强弱
         EMLiveGameMessageAckWinPrize, //玩家游戏结果
         EMLiveGameMessageAckCancelGame,//Server 游戏取消
         EMLiveGameMessageAckDeviceStatistics, //Server统计机台信息
         EMLiveGameMessageAckUserAccessAmount//Server送的游戏次数
    	}
    
    	/// <summary>
    	/// Implicit values run from Up = 0 through DownRight = 7, then DownClaw = 8 and None = 9.
    	/// Reordering the members changes these numbers.
    	/// </summary>
    	public enum EMLiveGameControl
    	{
    	    EMGameControlUp = 0,//控制上
    	    EMGameControlDown,//控制下
    	    EMGameControlLeft,//控制左
    	    EMGameControlRight,//控制右
    	    
    		EMGameControlUpLeft, //控制 上左
    		EMGameControlUpRight, //控制 上右
    		EMGameControlDownLeft, //控制 下左
    		EMGameControlDownRight, //控制 下右
    		
    	    EMGameControlDownClaw,//抓
    	    EMGameControlNone, //无
    	    
    	};
    
    	/// <summary>
    	/// Front camera is 0 and side camera is 1.
    	/// </summary>
    	public enum EMLiveGameCamera
    	{
    		EMGameCameraOfFront = 0, //主摄像头
    	    EMGameCameraOfSide//侧摄像头
    	}
    
    }

    /// <summary>
    /// Holds only the static extern entry points and the callback delegate types that the native
    /// library calls back into.
    /// </summary>
    public class LiveGameSDK
    {
        #region SDK Methods
        /// <summary>
        /// Native code keeps the delegate instances it is given. The caller must hold a managed
        /// reference to each one for as long as it may fire, or the garbage collector can free it
        /// and the native callback will crash.
        /// </summary>
        public delegate void VideoConnectStatusDelegate(int channel,int status);

        public delegate void VideoOpenedDelegate(int width, int height);

        /// <summary>
        /// dataPtr points to unmanaged memory holding length bytes. Copy the data out, for example
        /// with Marshal.Copy, before using it as managed data.
        /// </summary>
        public delegate void VideoFrameReceivedDelegate(IntPtr dataPtr, Int32 length);

        public delegate void VideoChangedDelegate(int channel);

        public delegate void MessageReceivedDelegate(string command, string data,int code);
        
        //视频Open API 

        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void openVideo([MarshalAs(UnmanagedType.LPStr)]string rtmpServer, [MarshalAs(UnmanagedType.LPStr)]string id,int channel, VideoConnectStatusDelegate connectStatusCallback, VideoOpenedDelegate openedCallback, VideoFrameReceivedDelegate frameCallback);

        /// <summary>
        /// EntryPoint names the exported symbol explicitly. It matches the method name, so the
        /// binding is the same as the default.
        /// </summary>
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi,EntryPoint = "closeVideo")]
        public static extern  void closeVideo();

        /// <summary>
        /// The channel switch is reported asynchronously through changedCallback with the new
        /// channel number.
        /// </summary>
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void swapChannel(Int32 channel, VideoChangedDelegate changedCallback);

        //消息
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void gameproto_init(MessageReceivedDelegate messageReceivedCallback);

        /// <summary>
        /// Counterpart of gameproto_init, which registers the message callback.
        /// </summary>
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void gameproto_uninit();

        /// <summary>
        /// Each string is marshalled as a null-terminated ANSI char*. The command strings from
        /// LiveGameConst fit this marshalling, since they are plain ASCII.
        /// </summary>
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void gameproto_sendmessage([MarshalAs(UnmanagedType.LPStr)]string command,
                                                        [MarshalAs(UnmanagedType.LPStr)]string data,
                                                        Int32 code,
                                                        [MarshalAs(UnmanagedType.LPStr)]string version);
        /// <summary>
        /// Sends a control input as an integer code with an extra string parameter.
        /// </summary>
        [DllImport("libLiveGameSDK.so", CharSet = CharSet.Ansi)]
        public static extern void gameproto_sendcontrol(Int32 ctrl, [MarshalAs(UnmanagedType.LPStr)]string param);
        #endregion

    }   
}
