/*
 * Plays the machine's live camera feed by receiving raw YUV 4:2:0 frames from VideoManager through
 * the callbacks passed to OpenVideo. VideoOpened sizes the plane buffers and the three one-byte
 * textures for the stream. VideoFrameReceived copies the Y, U and V planes out of native memory,
 * and CreateTexture uploads them and binds them to the video image's material. The isRendering
 * flag drops new frames while an upload is still waiting on the main thread. The loading overlay
 * is hidden one second after the stream opens or the first frame arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Runtime.InteropServices;

public class VideoViewController : MonoBehaviour
{
    public RectTransform rtVideoHolder;

    public Image imageVideo;

    public Image imageCamera;

    public GameObject imageLoading;
    
    public Text textbox;

    /// <summary>
    /// These sizes are static, so they are shared by every instance, and VideoOpened overwrites
    /// them when the stream differs.
    /// </summary>
    private static int Width = 960, Height = 720;

    private Texture2D texY, texU, texV;

    private byte[] yuvData = new byte[(int)(Width * Height * 1.5)];

    /// <summary>
    /// The buffers hold one full-size luma plane and two quarter-size chroma planes. At 960x720
    /// that is 691200 bytes for Y and 172800 each for U and V.
    /// </summary>
    private byte[] dataY = new byte[Width * Height];
    private byte[] dataU = new byte[Width * Height / 4];
    private byte[] dataV = new byte[Width * Height / 4];

    private bool isRendering = false;

    void Awake()
    {
        BindingClick();
    }

    void Start()
    {
        

    }

    #region ButtonClick

    private void BindingClick()
    {
        imageCamera.GetComponent<Button>().onClick.AddListener(SwapCameraClick);
    }

    private void SwapCameraClick()
    {
        SwapVideo();
    }

    #endregion

    #region Loading

    private void ShowLoading()
    {
        imageLoading.SetActive(true);
    }

    /// <summary>
    /// The one-second wait is followed by a visibility check, so only the first coroutine started
    /// does the work and later ones do nothing. SendMessage calls SetStartButton on the components
    /// of the main camera's GameObject.
    /// </summary>
    IEnumerator HideLoading()
    {
        yield return new WaitForSeconds(1);
        if (imageLoading.activeSelf)
        {
            if (GetReady())
            {
                Camera.main.SendMessage("SetStartButton");
            }
            imageLoading.SetActive(false);
        }
    }

    #endregion

    #region Video操作

    public void OpenVideo()
    {
        imageLoading.SetActive(true);
        // RoomManager's room must already hold a product, because its device number selects the
        // stream.
        VideoManager.OpenVideo(RoomManager.GetRoom().bean.deviceNo, VideoOpened, VideoFrameReceived);
    }

    public void CloseVideo()
    {
        VideoManager.CloseVideo();
    }

    /// <summary>
    /// 切换画面
    /// </summary>
    public void SwapVideo()
    {
        VideoManager.SwapChannel();
        AppsFlyerHandler.SwitchCamera();
        GoogleAnalyticsController.Instance.LogEvent("Switch_camera");
    }

    #endregion

    #region Delegate

    private void VideoOpened(int width, int height)
    {
        StartCoroutine(HideLoading());

        if (Width == width && Height == height) {
            // Textures are created on the main thread, as Unity requires. The callback's thread is
            // not assumed, so the work is queued there.
            UnityThread.ThreadCenter.QueueOnMainThread(() => {
                if (texY == null) texY = new Texture2D(Width, Height, TextureFormat.Alpha8, false, true);
                if (texU == null) texU = new Texture2D(Width / 2, Height / 2, TextureFormat.Alpha8, false, true);
                if (texV == null) texV = new Texture2D(Width / 2, Height / 2, TextureFormat.Alpha8, false, true);
            });
            return;
        }

        // A different size reallocates every buffer. At 1280x720 the Y buffer is 921600 bytes and
        // U and V are 230400 each.
        Width = width;
        Height = height;
        yuvData = new byte[(int)(Width * Height * 1.5)];
        dataY = new byte[Width * Height];
        dataU = new byte[Width * Height / 4];
        dataV = new byte[Width * Height / 4];

        UnityThread.ThreadCenter.QueueOnMainThread(() => {
            Destroy(texY);
            Destroy(texU);
            Destroy(texV);
            texY = new Texture2D(Width, Height, TextureFormat.Alpha8, false, true);
            texU = new Texture2D(Width / 2, Height / 2, TextureFormat.Alpha8, false, true);
            texV = new Texture2D(Width / 2, Height / 2, TextureFormat.Alpha8, false, true);
        });
    }

    private void VideoFrameReceived(IntPtr dataPtr, int length)
    {
        if (imageLoading.activeSelf)
        {
            StartCoroutine(HideLoading());
        }

        if (!isRendering)
        {
            Marshal.Copy(dataPtr, dataY, 0, Width * Height);

            // U starts right after Y, at offset W*H, and V starts at W*H*5/4. At 960x720 those
            // offsets are 691200 and 864000.
            Marshal.Copy(new IntPtr(dataPtr.ToInt64() + Width * Height), dataU, 0, Width * Height / 4);

            Marshal.Copy(new IntPtr(dataPtr.ToInt64() + Width * Height * 5 / 4), dataV, 0, Width * Height / 4);

            CreateTexture();

        }
    }

    #endregion


    #region Other

    public bool GetReady()
    {
        // Ready means the video is ready and either the user's play state has reached Play or
        // there is no user id.
        if (VideoManager.GetVideo().isReady && UserManager.GetUser().playState >= EMPlayState.EMPLAY_CONNECTED)
        {
            return true;
        }
        else if (VideoManager.GetVideo().isReady && string.IsNullOrEmpty(UserManager.GetUser().userId))
        {
            return true;
        }
        return false;
    }

    private void CreateTexture()
    {
        // Frames that arrive before the queued texture creation has run are dropped.
        if (texY == null || texU == null || texV == null)
        {
            return;
        }
        isRendering = true;
        try
        {

            texY.LoadRawTextureData(dataY);
            texU.LoadRawTextureData(dataU);
            texV.LoadRawTextureData(dataV);
            // Apply and the material binding run on the main thread. isRendering is cleared only
            // there or on an exception, so frames stay dropped until then. The texture property
            // names must match the image material's shader.
            UnityThread.ThreadCenter.QueueOnMainThread(() =>
            {
                texY.Apply();
                texU.Apply();
                texV.Apply();

                imageVideo.material.SetTexture("_YTexture", texY);
                imageVideo.material.SetTexture("_UTexture", texU);
                imageVideo.material.SetTexture("_VTexture", texV);

                isRendering = false;
            });

        }
        catch (Exception e)
        {
            isRendering = false;
            LogHelper.Error(string.Format("CreateTexture error:{0}", e.ToString()));
        }
    }

    #endregion
}
