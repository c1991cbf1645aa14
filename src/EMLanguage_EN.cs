/// <summary>
/// Holds fixed Traditional Chinese labels for room screens, numbered 0–6 independently of
/// EMLanguage, so matching names can differ in value.
/// </summary>
public enum EMLanguage_EN
{
    [StringValue("觀看：")]
    roomViewer = 0, //观看人数
    [StringValue("預約：")]
    roomReserver = 1,  //預約
    [StringValue("回收")]
    roomRecycle = 2,
    [StringValue("開始")]
    roomStartGame = 3,
    [StringValue("時間：")]
    roomGameTime = 4,  //游戏剩余时间
    [StringValue("離開")] 
    roomGameBack = 5,
    [StringValue("再來一局")] 
    roomGameAgain = 6, //再来一局   
}
