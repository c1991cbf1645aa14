/*
 * The game's side of the native live-game SDK (libLiveGameSDK.so, see LiveGameSDKWrapper.cs):
 * sends the claw-machine commands and controls, opens/closes/swaps the machine's video, and hands
 * what the SDK calls back to the static events that AppAdapter and VideoManager subscribe.
 * The SDK calls back from its own thread: the message events fire on that thread (AppAdapter queues
 * the commands to the main thread); the video events are raised on the main thread, as the video
 * view starts coroutines from them, each frame copied first. The native callbacks are kept in
 * static fields so the GC cannot collect them while the SDK holds them. The message channel is
 * initialised on the first SendMessage, never at type load: nothing on the launch path touches
 * the native library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LiveGameSDK;
using UnityThread;
using NativeSDK = LiveGameSDK.LiveGameSDK;

namespace LiveGameSDK.Protocol
{
    /// <summary>
    /// All state is static and shared by the game's main thread and the SDK's thread; the init
    /// flag, the video flag and the channel change under _lock, while _framePending is volatile
    /// instead.
    /// </summary>
    public static class LiveGameService
    {
        // 协议版本
        private const string PROTOCOL_VERSION = "1.0";

        #region Events

        /// <summary>
        /// Raised on the SDK thread with the message's code when the connect ACK command arrives.
        /// </summary>
        public static event Action<int> liveGameConnectStatusCallback;

        /// <summary>
        /// Raised for any incoming message whose code is non-zero, with that code and the ACK value
        /// LiveGameFactory gives for the command; it fires before the command-specific events.
        /// </summary>
        public static event Action<int, LiveGameEnums.EMLiveGameMessageAck> liveGameErrorCallback;

        /// <summary>
        /// Raised last for every incoming message, so a connect ACK or sync-time message reaches
        /// its own event first and then this one too.
        /// </summary>
        public static event Action<string, string, int> liveGameMessageReceivedCallback;

        /// <summary>
        /// Gets the delay ParseDelay reads from a sync-time message, or 0 when it cannot be read.
        /// </summary>
        public static event Action<int> liveGameSyncTimeCallback;

        /// <summary>
        /// Gets only the status; the channel the SDK passes with it is dropped.
        /// </summary>
        public static event Action<int> videoConnectStatusCallback;

        public static event Action<int, int> videoOpenedCallback;

        /// <summary>
        /// The pointer addresses a pinned copy that is unpinned as soon as the handlers return, so
        /// a handler must copy what it needs and not keep the pointer.
        /// </summary>
        public static event Action<IntPtr, int> videoFrameReceivedCallback;

        #endregion

        #region Native callbacks (kept alive for the SDK)

        /// <summary>
        /// Static readonly, so each delegate is created once at type initialization and the same
        /// object is handed to the SDK by gameproto_init, openVideo and swapChannel.
        /// </summary>
        private static readonly NativeSDK.MessageReceivedDelegate _messageReceived = OnMessageReceived;
        private static readonly NativeSDK.VideoConnectStatusDelegate _videoConnectStatus = OnVideoConnectStatus;
        private static readonly NativeSDK.VideoOpenedDelegate _videoOpened = OnVideoOpened;
        private static readonly NativeSDK.VideoFrameReceivedDelegate _videoFrameReceived = OnVideoFrameReceived;
        private static readonly NativeSDK.VideoChangedDelegate _videoChanged = OnVideoChanged;

        #endregion

        /// <summary>
        /// Guards _protoInitialized, _videoOpen and _channel, which both the main thread and the
        /// SDK's callbacks touch.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Never cleared, so after one successful gameproto_init every later send goes straight to
        /// the native call.
        /// </summary>
        private static bool _protoInitialized;
        private static bool _videoOpen;
        /// <summary>
        /// Set on the SDK thread when a frame is queued and cleared on the main thread when it
        /// runs; volatile so each thread sees the other's write without taking _lock.
        /// </summary>
        private static volatile bool _framePending;
        /// <summary>
        /// Holds the channel last chosen by OpenVideo or SwapCamera, or last reported through
        /// OnVideoChanged.
        /// </summary>
        private static int _channel = (int)LiveGameEnums.EMLiveGameCamera.EMGameCameraOfFront;

        #region Messages

        /// <summary>
        /// An empty or null cmd is dropped without a log line, and null data is sent as an empty
        /// string. Any exception, from the first-use init or from the send, is logged and not
        /// rethrown, so the caller gets no failure signal.
        /// </summary>
        public static void SendMessage(string cmd, string data)
        {
            if (string.IsNullOrEmpty(cmd))
            {
                return;
            }
            try
            {
                EnsureProto();
                NativeSDK.gameproto_sendmessage(cmd, data ?? string.Empty, 0, PROTOCOL_VERSION);
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("LiveGameService.SendMessage {0} failed: {1}", cmd, e.Message));
            }
        }

        /// <summary>
        /// Each control goes out as its enum number plus the direction string from GetControlParam;
        /// a value GetControlParam does not map goes out with an empty string.
        /// </summary>
        public static void Sendcontrol(LiveGameEnums.EMLiveGameControl control)
        {
            try
            {
                EnsureProto();
                NativeSDK.gameproto_sendcontrol((int)control, GetControlParam(control));
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("LiveGameService.Sendcontrol {0} failed: {1}", control, e.Message));
            }
        }

        /// <summary>
        /// Runs under _lock so two threads sending at the same moment cannot both call
        /// gameproto_init.
        /// </summary>
        private static void EnsureProto()
        {
            lock (_lock)
            {
                if (_protoInitialized)
                {
                    return;
                }
                NativeSDK.gameproto_init(_messageReceived);
                // Set only after the init returns: if gameproto_init throws, the flag stays false
                // and the next send tries the init again.
                _protoInitialized = true;
            }
        }

        // 控制方向 -> 协议里的方向字符串
        private static string GetControlParam(LiveGameEnums.EMLiveGameControl control)
        {
            switch (control)
            {
                case LiveGameEnums.EMLiveGameControl.EMGameControlUp: return LiveGameConst.kLiveGameSocketMsgControlUp;
                case LiveGameEnums.EMLiveGameControl.EMGameControlDown: return LiveGameConst.kLiveGameSocketMsgControlDown;
                case LiveGameEnums.EMLiveGameControl.EMGameControlLeft: return LiveGameConst.kLiveGameSocketMsgControlLeft;
                case LiveGameEnums.EMLiveGameControl.EMGameControlRight: return LiveGameConst.kLiveGameSocketMsgControlRight;
                case LiveGameEnums.EMLiveGameControl.EMGameControlUpLeft: return LiveGameConst.kLiveGameSocketMsgControlUpLeft;
                case LiveGameEnums.EMLiveGameControl.EMGameControlUpRight: return LiveGameConst.kLiveGameSocketMsgControlUpRight;
                case LiveGameEnums.EMLiveGameControl.EMGameControlDownLeft: return LiveGameConst.kLiveGameSocketMsgControlDownLeft;
                case LiveGameEnums.EMLiveGameControl.EMGameControlDownRight: return LiveGameConst.kLiveGameSocketMsgControlDownRight;
                case LiveGameEnums.EMLiveGameControl.EMGameControlDownClaw: return LiveGameConst.kLiveGameSocketMsgControlDownClaw;
                // Any value not listed above maps to an empty string.
                default: return string.Empty;
            }
        }

        // SDK thread: every message goes on to the game; a failed ACK is also reported as an error.
        private static void OnMessageReceived(string cmd, string data, int code)
        {
            // Normalized first so the comparisons below, the ACK lookup and every handler get
            // non-null strings.
            cmd = cmd ?? string.Empty;
            data = data ?? string.Empty;

            // The checks are not exclusive: a connect ACK with code 3 raises the error event, then
            // the connect status with 3, then the generic event, three calls in all.
            if (code != 0)
            {
                // Each event is copied to a local before the null check, so a handler removed on
                // another thread between the check and the call cannot leave a null delegate to
                // call.
                Action<int, LiveGameEnums.EMLiveGameMessageAck> error = liveGameErrorCallback;
                if (error != null)
                {
                    // GetMessageAck runs inside the lambda, so an exception from it is caught and
                    // logged by Invoke just like one thrown by a handler.
                    Invoke(() => error(code, LiveGameFactory.Instance().GetMessageAck(cmd)), "error");
                }
            }

            if (cmd == LiveGameConst.kLiveGameSocketMsgConnectAck)
            {
                Action<int> status = liveGameConnectStatusCallback;
                if (status != null)
                {
                    Invoke(() => status(code), "connect status");
                }
            }
            else if (cmd == LiveGameConst.kLiveGameSocketMsgSyncTime)
            {
                Action<int> sync = liveGameSyncTimeCallback;
                if (sync != null)
                {
                    // The delay is parsed only when there is a subscriber to receive it.
                    int delay = ParseDelay(data);
                    Invoke(() => sync(delay), "sync time");
                }
            }

            Action<string, string, int> received = liveGameMessageReceivedCallback;
            if (received != null)
            {
                // The command itself labels this call in the log if a handler throws.
                Invoke(() => received(cmd, data, code), cmd);
            }
        }

        // SYNC_TIME data: the delay, first field of the '|' list
        private static int ParseDelay(string data)
        {
            // Example: " 250 |x" gives the first field " 250 ", trimmed and parsed as 250; "12.7"
            // fails the int parse and becomes 12 through the double path; "abc" or an empty list
            // gives 0.
            List<string> list = ConvertHelper.StrToList(data);
            if (list.Count == 0)
            {
                return 0;
            }
            string text = list[0].Trim();
            int delay;
            if (int.TryParse(text, out delay))
            {
                return delay;
            }
            double value;
            // The range check comes before the cast because casting an out-of-range double to int
            // has no defined result; "3e10" therefore gives 0, while "-7.9" truncates to -7.
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
                && value >= int.MinValue && value <= int.MaxValue)
            {
                return (int)value;
            }
            return 0;
        }

        #endregion

        #region Video

        /// <summary>
        /// Opening while a video is open first closes it under the lock, so a second call replaces
        /// the stream. If the native open throws, _videoOpen is cleared again and the error is only
        /// logged.
        /// </summary>
        public static void OpenVideo(string host, string deviceNo)
        {
            try
            {
                lock (_lock)
                {
                    if (_videoOpen)
                    {
                        NativeSDK.closeVideo();
                        _videoOpen = false;
                    }
                    // 每次打开都从正面摄像头开始
                    _channel = (int)LiveGameEnums.EMLiveGameCamera.EMGameCameraOfFront;
                    // Marked open before the native call, which runs outside the lock, so a
                    // CloseVideo that arrives meanwhile still reaches closeVideo.
                    _videoOpen = true;
                }
                // A null host or device number goes to the SDK as an empty string; the three
                // callbacks are the kept-alive static delegates.
                NativeSDK.openVideo(host ?? string.Empty, deviceNo ?? string.Empty, _channel, _videoConnectStatus, _videoOpened, _videoFrameReceived);
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    _videoOpen = false;
                }
                LogHelper.Error(string.Format("LiveGameService.OpenVideo failed: {0}", e.Message));
            }
        }

        /// <summary>
        /// Does nothing unless a video is marked open. The flag is cleared before closeVideo runs,
        /// so if closeVideo throws, the stream still counts as closed and only a log line remains.
        /// </summary>
        public static void CloseVideo()
        {
            try
            {
                lock (_lock)
                {
                    if (!_videoOpen)
                    {
                        return;
                    }
                    _videoOpen = false;
                }
                NativeSDK.closeVideo();
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("LiveGameService.CloseVideo failed: {0}", e.Message));
            }
        }

        // 切换正面/侧面摄像头
        public static void SwapCamera()
        {
            try
            {
                int channel;
                lock (_lock)
                {
                    if (!_videoOpen)
                    {
                        return;
                    }
                    // Front becomes side; side, or any other channel the SDK last reported,
                    // becomes front.
                    _channel = _channel == (int)LiveGameEnums.EMLiveGameCamera.EMGameCameraOfFront
                        ? (int)LiveGameEnums.EMLiveGameCamera.EMGameCameraOfSide
                        : (int)LiveGameEnums.EMLiveGameCamera.EMGameCameraOfFront;
                    // The new channel is copied out so the native call can run outside the lock
                    // with exactly the value chosen here.
                    channel = _channel;
                }
                // OnVideoChanged later stores whatever channel the SDK reports, and that replaces
                // the value set above.
                NativeSDK.swapChannel(channel, _videoChanged);
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("LiveGameService.SwapCamera failed: {0}", e.Message));
            }
        }

        // SDK thread: (channel, status) -> status, on the main thread
        private static void OnVideoConnectStatus(int channel, int status)
        {
            // The subscriber is read when the queued action runs on the main thread, not when the
            // SDK calls, so a handler added in between still gets the status.
            ThreadCenter.QueueOnMainThread(() =>
            {
                Action<int> callback = videoConnectStatusCallback;
                if (callback != null)
                {
                    Invoke(() => callback(status), "video status");
                }
            });
        }

        /// <summary>
        /// Forwards the video's width and height to the main thread, reading the subscriber there
        /// as OnVideoConnectStatus does.
        /// </summary>
        private static void OnVideoOpened(int width, int height)
        {
            ThreadCenter.QueueOnMainThread(() =>
            {
                Action<int, int> callback = videoOpenedCallback;
                if (callback != null)
                {
                    Invoke(() => callback(width, height), "video opened");
                }
            });
        }

        // The frame is only valid during this call, so it is copied; a frame that comes while the
        // last one still waits for the main thread is dropped.
        private static void OnVideoFrameReceived(IntPtr dataPtr, int length)
        {
            // With no subscriber nothing is copied; a frame is also skipped while an earlier one
            // is still queued or when the pointer is null.
            if (videoFrameReceivedCallback == null || _framePending || dataPtr == IntPtr.Zero)
            {
                return;
            }
            byte[] frame = new byte[length];
            Marshal.Copy(dataPtr, frame, 0, length);
            // Set after the copy and before queueing, so the SDK's next frame sees it: if three
            // frames arrive before the main thread runs, the first is shown and the other two are
            // dropped.
            _framePending = true;
            ThreadCenter.QueueOnMainThread(() =>
            {
                // Cleared before the handler runs, so a frame arriving during the handler can be
                // queued for the next main-thread pass.
                _framePending = false;
                Action<IntPtr, int> callback = videoFrameReceivedCallback;
                if (callback == null)
                {
                    return;
                }
                // Pinning keeps the GC from moving the array while handlers read it through the
                // raw pointer; the finally releases the pin even if the handler path throws.
                GCHandle pinned = GCHandle.Alloc(frame, GCHandleType.Pinned);
                try
                {
                    Invoke(() => callback(pinned.AddrOfPinnedObject(), frame.Length), "video frame");
                }
                finally
                {
                    pinned.Free();
                }
            });
        }

        /// <summary>
        /// Raises no event: the reported channel only replaces _channel under the lock and is
        /// logged.
        /// </summary>
        private static void OnVideoChanged(int channel)
        {
            lock (_lock)
            {
                _channel = channel;
            }
            LogHelper.Info(string.Format("video channel = {0}", channel));
        }

        #endregion

        // An exception must not go back into the native SDK's thread.
        private static void Invoke(Action action, string what)
        {
            // Used on both the SDK thread and the main thread; the full exception, stack trace
            // included, goes to the log, and the later events in the same callback still fire.
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("LiveGameService {0} callback error: {1}", what, e));
            }
        }
    }
}
