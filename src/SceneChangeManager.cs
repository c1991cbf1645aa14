/*
 * Keeps a stack of visited scenes and loads whatever is on top. ChangeScene pushes and BackScene
 * pops, and each then starts a transition. Moving into or out of the room scene goes through a
 * loading overlay. A coroutine captures the screen and opens the loading scene. Update then runs
 * CheckState each frame, which waits for the overlay's animation, loads the target additively,
 * holds a short black buffer, and unloads the overlay. Other moves load the target directly in
 * Single mode. New requests are ignored until a transition has fully finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChangeManager : Singleton<SceneChangeManager>
{
    /// <summary>
    /// 切换场景状态
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Room transitions pass INIT, TRANSACTION, SCENE, BUFFER_END and then END; plain
        /// transitions jump straight to SCENE and then END.
        /// </summary>
        LOADING_INIT,
        LOADING_TRANSACTION,
        LOADING_SCENE,
        LOADING_BUFFER_END,
        LOADING_END
    }

    // 场景名
    public const string SCENE_NAME_LAUNCH = "LaunchScene";
    public const string SCENE_NAME_MAIN = "HomeScene";
    public const string SCENE_NAME_ROOM = "RoomScene";
    public const string SCENE_NAME_USER_INFO = "UserInfoScene";
    public const string SCENE_NAME_RECORD = "RecordScene";
    public const string SCENE_NAME_ADDRESS_LIST = "AddressListScene";
    public const string SCENE_NAME_ADDRESS_DETAIL = "AddressDetailScene";
    public const string SCENE_NAME_RECHARGE = "RechargeScene";
    public const string SCENE_NAME_LOADING = "LoadingScene";
    public const string SCENE_NAME_SETTING = "SettingScene";
    public const string SCENE_NAME_BACKPACK = "BackpackScene";
    public const string SCENE_NAME_MAIL = "MailScene";
    public const string SCENE_NAME_SHIPPING_ORDER = "ShippingOrderScene";
    public const string SCENE_NAME_BOOKMARK = "BookmarkScene";

    // 各个界面的传值
    private List<SceneState> _sceneList = new List<SceneState>();

    // 当前状态
    private State _currentState = State.LOADING_END;

    // loading界面控制器
    private LoadingViewController _loading;

    // 初始化黑屏缓冲时间
    private float deltaTime;

    // 黑屏缓冲时间
    private const float bufferTime = 0.25f;

    /// <summary>
    /// 是否已经-启动
    /// </summary>
    public bool alreadyLaunch
    {
        get
        {
            // True once any scene has been pushed; it becomes false again if BackScene pops the
            // last entry.
            return _sceneList.Count > 0;
        }
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        CheckState();
    }

    public SceneState lastSceneState
    {
        get
        {
            if (_sceneList.Count > 1)
            {
                // The entry just below the top, which is the scene being returned to or come from;
                // NONE when fewer than two scenes are stacked.
                return _sceneList[_sceneList.Count - 2];
            }
            return SceneState.NONE;
        }
    }

    public SceneState currentSceneState
    {
        get
        {
            if(_sceneList.Count > 0)
            {
                return _sceneList[_sceneList.Count - 1];
            } 
            // An empty stack reports HOME_SCENE, so a first ChangeScene(HOME_SCENE) takes the
            // reload branch and pushes nothing.
            return SceneState.HOME_SCENE;
        }
    }

    #region 切换场景管理

    public void ChangeScene(SceneState sceneState)
    {
        if (currentSceneState == sceneState)
        {
            // A same-scene request reloads at once, without touching the stack or checking the
            // busy guard.
            ReloadScene();
        }
        else if (_loading == null && _currentState == State.LOADING_END)
        {
            // Pushed before isRoom is computed, so current is the destination and last is the
            // origin; from [HOME, ROOM], going to RECORD gives last = ROOM and takes the overlay
            // path.
            _sceneList.Add(sceneState);

            bool isRoom = (currentSceneState == SceneState.ROOM_SCENE || lastSceneState == SceneState.ROOM_SCENE);

            ChangeScene(isRoom);
        }
    }

    public void BackScene()
    {
        if (_sceneList.Count > 0 && _loading == null && _currentState == State.LOADING_END)
        {
            // Computed before the pop, so here current is the scene being left and last is its
            // destination.
            bool isRoom = (currentSceneState == SceneState.ROOM_SCENE || lastSceneState == SceneState.ROOM_SCENE);

            _sceneList.RemoveAt(_sceneList.Count - 1);

            ChangeScene(isRoom);
        }
    }

    private void ChangeScene(bool isRoom)
    {
        // Guard repeated here because both public callers reach this method, and starting a second
        // coroutine would break the state machine.
        if (_loading != null || _currentState != State.LOADING_END)
        {
            return;
        }

        if (isRoom)
        {
            _currentState = State.LOADING_INIT;

            StartCoroutine(LoadingInit());
        }
        else
        {
            _currentState = State.LOADING_SCENE;

            StartCoroutine(LoadingScene(LoadSceneMode.Single));
        }
    }

    private void ReloadScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(GetSceneNameByState(currentSceneState));
    }

    private string GetSceneNameByState(SceneState sceneState)
    {
        switch (sceneState)
        {
            case SceneState.ADDRESS_DETAIL_SCENE: return SCENE_NAME_ADDRESS_DETAIL;
            case SceneState.ADDRESS_LIST_SCENE: return SCENE_NAME_ADDRESS_LIST;
            case SceneState.BACKPACK_SCENE: return SCENE_NAME_BACKPACK;
            case SceneState.GAME_RECORD_SCENE: return SCENE_NAME_RECORD;
            case SceneState.HOME_SCENE: return SCENE_NAME_MAIN;
            case SceneState.LAUNCH_SCENE: return SCENE_NAME_LAUNCH;
            case SceneState.MAIL_SCENE: return SCENE_NAME_MAIL;
            case SceneState.RECHARGE_SCENE: return SCENE_NAME_RECHARGE;
            case SceneState.ROOM_SCENE: return SCENE_NAME_ROOM;
            case SceneState.SETTING_SCENE: return SCENE_NAME_SETTING;
            case SceneState.USER_INFO_SCENE: return SCENE_NAME_USER_INFO;
            case SceneState.LOADING: return SCENE_NAME_LOADING;
            case SceneState.SHIPPING_ORDER_SCENE: return SCENE_NAME_SHIPPING_ORDER;
			case SceneState.BOOKMARK_SCENE: return SCENE_NAME_BOOKMARK;
            // Any state without a mapping, for example NONE, yields an empty name.
            default: return string.Empty;
        }
    }

    #endregion

    #region 黑屏动画

    private void CheckState()
    {
        switch (_currentState)
        {
            case State.LOADING_INIT:
                // Reset on every frame while LoadingInit runs, so the buffer timer starts from
                // zero.
                deltaTime = 0;
                break;
            case State.LOADING_TRANSACTION:
                // Waits for the overlay's opening animation to end; the state is switched in the
                // same frame so the load coroutine is not started twice.
                if (_loading != null && !_loading.isAnimating)
                {
                    // 防止被动画遮住，需要on top
                    StartCoroutine(LoadingScene(LoadSceneMode.Additive));
                    _currentState = State.LOADING_SCENE;
                }
                break;
            case State.LOADING_SCENE:
                break;
            case State.LOADING_BUFFER_END:
                // 黑画面缓冲，会让队员玩的时候有体验过场，如果不需要可以删了
                if (bufferTime > deltaTime)
                {
                    // Unscaled time keeps the buffer running even if timeScale is 0; at 60 fps the
                    // 0.25 s lasts about 15 frames.
                    deltaTime += Time.unscaledDeltaTime;
                }
                else if (_loading != null)
                {
                    _loading.state = LoadingState.LoadRoomEnd;
                    _currentState = State.LOADING_END;
                }
                break;
            case State.LOADING_END:
                // Waits for the closing animation, then clears _loading before unloading, so new
                // scene requests are accepted while the overlay scene is still unloading.
                if (_loading != null && !_loading.isAnimating)
                {
                    _loading = null;

                    StartCoroutine(UnloadLoading());
                }
                break;
        }
    }

    #endregion

    // 黑画面初始化
    private IEnumerator LoadingInit()
    {
        // Waiting for end of frame lets the screenshot capture the fully rendered current frame.
        yield return new WaitForEndOfFrame();
        Texture2D screenShot = UnityEngine.ScreenCapture.CaptureScreenshotAsTexture();

        // 导入黑屏界面
        AsyncOperation loadSceneAsync = SceneManager.LoadSceneAsync(SCENE_NAME_LOADING, LoadSceneMode.Single);
        yield return loadSceneAsync;
        // Requires a GameObject named Canvas with a LoadingViewController in the loading scene.
        _loading = GameObject.Find("Canvas").GetComponent<LoadingViewController>();
        _loading.texture = screenShot;
        _loading.state = LoadingState.LoadRoomStart;

        // One more frame passes before TRANSACTION, so the overlay has started its animation
        // before CheckState polls isAnimating.
        yield return 0;

        _currentState = State.LOADING_TRANSACTION;
    }

    private IEnumerator LoadingScene(LoadSceneMode loadSceneMode)
    {
        // 导入界面
        AsyncOperation resAsync = SceneManager.LoadSceneAsync(GetSceneNameByState(currentSceneState), loadSceneMode);
        yield return resAsync;

        // 设置当前场景
        if (loadSceneMode == LoadSceneMode.Additive)
        {
            // The additively loaded scene is made active so it, and not the overlay, becomes the
            // active scene.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(GetSceneNameByState(currentSceneState)));
            yield return 0;
        }

        // The overlay path continues to the black buffer; a direct load is finished here.
        _currentState = loadSceneMode == LoadSceneMode.Additive ? State.LOADING_BUFFER_END : State.LOADING_END;
    }

    // 卸载黑画面
    private IEnumerator UnloadLoading()
    {
        UnityEngine.SceneManagement.Scene loadingScene = SceneManager.GetSceneByName(SCENE_NAME_LOADING);
        AsyncOperation unloadSceneAsync = SceneManager.UnloadSceneAsync(loadingScene);
        yield return unloadSceneAsync;
    }
}
