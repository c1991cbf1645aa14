/*
 * Stages of the loading screen shown between scenes (LoadingViewController.state).
 */
public enum LoadingState
{
    LoadNormalStart = 0,    // 普通场景切换
    LoadRoomStart,          // 进入/离开房间的过场开始
    LoadRoomEnd,            // 房间过场结束
}
