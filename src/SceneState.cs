/*
 * The game's screens. SceneChangeManager maps each one to its scene name; NONE is what
 * lastSceneState gives when there is no previous screen.
 */
public enum SceneState
{
    NONE = 0,
    LAUNCH_SCENE,
    HOME_SCENE,
    ROOM_SCENE,
    USER_INFO_SCENE,
    GAME_RECORD_SCENE,
    ADDRESS_LIST_SCENE,
    ADDRESS_DETAIL_SCENE,
    RECHARGE_SCENE,
    LOADING,
    SETTING_SCENE,
    BACKPACK_SCENE,
    MAIL_SCENE,
    SHIPPING_ORDER_SCENE,
    BOOKMARK_SCENE,
}
