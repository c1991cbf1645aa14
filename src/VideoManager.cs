/*
 * Static wrapper that opens and closes one live video stream through LiveGameService for a shared
 * Video object. OpenVideo stores the caller's opened and frame actions, subscribes three private
 * handlers and starts the stream; the handlers update the Video's status and isReady and forward
 * to the stored actions. CloseVideo undoes all of this, and ResetVideo closes and reopens with the
 * same actions.
 */
using System;
using UnityEngine;

using LiveGameSDK;
using LiveGameSDK.Protocol;

public class VideoManager
{
    #region Public Fuction
    public static Video GetVideo()
    {
        if (_video == null)
        {
            _video = new Video();
        }
        return _video;
    }

    public static void ResetVideo()
    {
        // The actions are copied before CloseVideo sets the stored ones to null, so the reopened
        // stream reports to the same receivers.
        Action<int, int> opened = actionVideoOpened;
        Action<IntPtr, int> received = actionYUVReceived;
        CloseVideo();
        // Blocks the calling thread for 200 ms between close and reopen; the device number comes
        // from the current room.
        System.Threading.Thread.Sleep(200);
        OpenVideo(RoomManager.GetRoom().bean.deviceNo, opened, received);
    }

    public static void OpenVideo(string deviceNumber, Action<int, int> actionOpened, Action<IntPtr, int> actionReceived)
    {
        actionVideoOpened = actionOpened;
        actionYUVReceived = actionReceived;

        GetVideo().deviceNumber = deviceNumber;

        // Handlers are added on every call, so each OpenVideo needs a CloseVideo before the next
        // one or every callback arrives more than once.
        LiveGameService.videoConnectStatusCallback += LiveGameService_VideoConnectStatusCallback;
        LiveGameService.videoOpenedCallback += LiveGameService_videoOpenedCallback;
        LiveGameService.videoFrameReceivedCallback += LiveGameService_videoFrameReceivedCallback;
        LiveGameService.OpenVideo(HostManager.liveHost, GetVideo().deviceNumber);
    }

    public static void CloseVideo()
    {
        actionVideoOpened = null;
        actionYUVReceived = null;

        LiveGameService.videoConnectStatusCallback -= LiveGameService_VideoConnectStatusCallback;
        LiveGameService.videoOpenedCallback -= LiveGameService_videoOpenedCallback;
        LiveGameService.videoFrameReceivedCallback -= LiveGameService_videoFrameReceivedCallback;

        GetVideo().isReady = false;

        LiveGameService.CloseVideo();
    }

    public static void SwapChannel()
    {
        LiveGameService.SwapCamera();
    }
    #endregion

    #region Private Fuction
    static void LiveGameService_VideoConnectStatusCallback(int status)
    {
        GetVideo().status = (EMVideoStatus)status;
    }

    static void LiveGameService_videoOpenedCallback(int width, int height)
    {
        GetVideo().isReady = true;
        if (actionVideoOpened != null)
            actionVideoOpened(width, height);
    }

    static void LiveGameService_videoFrameReceivedCallback(IntPtr dataPtr, int length)
    {
        if (dataPtr == IntPtr.Zero)
            return;

        if (actionYUVReceived == null)
            return;

        // A received frame marks the video ready even if the opened callback has not fired yet.
        if (!GetVideo().isReady)
            GetVideo().isReady = true;

        if (actionYUVReceived != null)
            actionYUVReceived(dataPtr, length);
    }
    #endregion

    #region Other
    private static Video _video;
    private static Action<int, int> actionVideoOpened;
    private static Action<IntPtr, int> actionYUVReceived;
    #endregion

}
