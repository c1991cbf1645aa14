/*
 * Ties the room screen's lifetime to the video view and room view controllers. Start opens the
 * video, enters the room, enables multi-touch, keeps the screen awake and adds an InfoHelper.
 * OnDestroy cleans up the room view and restores the touch and sleep settings. Pausing the app
 * closes the video and exits the room, and resuming reopens both at once and again 0.2 seconds
 * later through OpenGame.
 */
using UnityEngine;
using UnityThread;
using System.Collections;
public class RoomController : MonoBehaviour
{
    public VideoViewController videoViewController;
    public RoomViewController roomViewController;
    void Start()
    {
        Input.multiTouchEnabled = true;
        ThreadCenter.QueueOnMainThread(() =>
        {

        });
        InitVideoView();
        InitRoomView();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        this.gameObject.AddComponent<InfoHelper>();
    }

    void OnDestroy()
    {
        Input.multiTouchEnabled = false;
        roomViewController.Clean();

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause == true)
        {
            videoViewController.CloseVideo();
            roomViewController.ExistRoom();
        }
        else
        {
            videoViewController.OpenVideo();
            roomViewController.EnterRoom();
            StartCoroutine(OpenGame());
        }
    }

    private void InitVideoView()
    {
        videoViewController.OpenVideo();
    }

    private void InitRoomView()
    {
        roomViewController.EnterRoom();
    }

    public void SetStartButton()
    {
        roomViewController.SetStartButtonStatus(true);
    }

    IEnumerator OpenGame()
    {
        yield return new WaitForSeconds(0.2f);
        videoViewController.OpenVideo();
        roomViewController.EnterRoom();
    }
}
