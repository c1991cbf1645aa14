/// <summary>
/// Lists the UI strings the game shows, each member naming a localization key through StringValue,
/// numbered 0–42 without gaps. Several members share one key: RoomBooking for both reservation
/// labels, Leave for both leave buttons, Recycle for room and backpack, and Back for two dialog
/// buttons. Editing such a key's text changes every place that uses it. Dialog texts come in title,
/// message and button triples (26–28, 29–31, 32–34).
/// </summary>
public enum EMLanguage
{
    [StringValue("RoomWatch")]
    roomViewer = 0, //观看人数
    [StringValue("RoomBooking")]
    roomReserverWithColon = 1, //预约：
    [StringValue("Recycle")]
    roomRecycle = 2,  //回收
    [StringValue("RoomBooking")]
    roomReserver = 3, //预约
    [StringValue("Leave")]    
    roomGameBack = 4, //离开
    [StringValue("Connecting")]
    roomGameConnecting = 5, //游戏连接中...
    [StringValue("PrizeToBag")]
    roomGameResultPlace = 6, //餘額轉入背包中
    [StringValue("Leave")]
    roomGameResultBack = 7, //离开
    [StringValue("KeepPlaying")]
    roomGameResultAgain = 8, //再来一局

    [StringValue("RoomRepairing")]
    baseRepairing = 9,  //机器已被保修中,请先退出游戏
    [StringValue("PrizeTimeOutTitle")]
    prizeTimeOutTips = 10,  //即將離開遊戲
    [StringValue("PrizeTimeOutMsg")]
    prizeTimeOutContent = 11, //領獎已超時,為讓下個使用者可以開始遊玩,請先領取電子幣,再重新進入游戏

    /// <summary>
    /// 12–22 label recharge, redeem, backpack and address-settings outcomes.
    /// </summary>
    [StringValue("RechargeSuccess")]
    rechargeSuccess = 12, //充值到账
    [StringValue("RedeemSuccess")]
    redeemCodeSuccess = 13, //兑换成功
    [StringValue("Bind")]
    backpackXptBinding = 14,  //绑定
    [StringValue("Recycle")]
    backpackRecycle = 15,  //回收
    [StringValue("PrizeShipping")]
    backpackSendOut = 16,  //宅配中
    [StringValue("PrizeShippingExpired")]
    backpackPostTimeout = 17, //宅配逾期
    [StringValue("SetAsDefault")]
    settingAddressDefault = 18, //设为預設
    [StringValue("Confirm1")]
    settingAddressConfirm = 19,  //确认
    [StringValue("SettingSuccess")]
    settingSuccess = 20,  //修改成功
    [StringValue("SettingFailed")]
    settingFailed = 21,  //修改失败
    [StringValue("Close")]
    closeButtonContext = 22, //关闭通用
    
    [StringValue("RoomRepairing")]
    existGame = 23, //离开游戏
    [StringValue("ServerOfflineMsg")]
    existGameDescription = 24, //关闭游戏确定要离开游戏
    [StringValue("Confirm")]
    exitGameCloseButtonContext = 25, //确认关闭按钮文案
    [StringValue("GameNeedsUpdateTitle")]
    updateGame = 26,
    [StringValue("GameNeedsUpdateMsg")]
    updateGameDescription = 27,  //版本需要更新
    [StringValue("Update")]
    updateGameCloseButtonContext = 28,  //确认关闭按钮文案

    [StringValue("videoConnectionErrorTitle")] videoConnectError = 29, //连线异常
    [StringValue("videoConnectionErrorMsg")]   videoConnectErrorDescription = 30, //连线异常描述
    [StringValue("Back")]                      videoConnectErrorCloseButtonContext = 31,//按钮关闭描述

    [StringValue("commonErrorTitle")] commonError = 32,
    [StringValue("commonErrorMsg")]   commonErrorDescription = 33,
    [StringValue("Back")]             commonErrorCloseButtonContext = 34,
    
    [StringValue("SUCCESS")]         successContext = 35, 
    [StringValue("GroupPrizeError")] groupPriceError = 36, 
    [StringValue("GroupPrizeMinError")] groupPriceMinError = 37, 
    [StringValue("GroupPrizeMaxError")] groupPriceMaxError = 38, 
    
    /// <summary>
    /// 39 and 40 label backpack items that are waiting for review or have failed it.
    /// </summary>
    [StringValue("CheckPending")]        backpackProductInit = 39, //審核中
    [StringValue("CheckFail")]           backpackProductCheckFail = 40, //審核失敗
    
    /// <summary>
    /// The list ends at 42; a new member should take 43 so existing numbers stay fixed.
    /// </summary>
    [StringValue("LogoutSuccess")]     logoutSuccess = 41,//登出成功
    [StringValue("LogoutFail")]        logoutError = 42, //登出失败,請重新登出
}
