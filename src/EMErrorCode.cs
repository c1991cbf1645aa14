/// <summary>
/// Gathers every failure the client can report into one int-backed enum, each member carrying a
/// string through the StringValue attribute. The values fall into three bands. Client-side codes
/// are 0–5 and 5001–5021. Five-digit codes (10000–99999, plus the 8100x payment codes) match the
/// numbers in server replies. Seven-digit API codes are the API number times 100. Because the bands
/// do not overlap, one int from any source can be cast straight to a member. A number with no
/// member still casts, but it names nothing and has no StringValue.
/// </summary>
public enum EMErrorCode
{
    //Client
    [StringValue("errorCode_success")]SUCCESS = 0,                    //成功
    /// <summary>
    /// The low client codes 1–5 sit below every server and API value in this enum, so no server
    /// member shares their numbers.
    /// </summary>
    [StringValue("errorCode_request_error")]REQUEST_ERROR = 1,        //请求错误
    [StringValue("errorCode_request_token_error")]REQUEST_TOKEN_ERROR = 2, //请求响应错误
    /// <summary>
    /// SERVER_ERROR (3) is a client code; the SERVER_ERROR_ members further down carry the server's
    /// own number in both name and value.
    /// </summary>
    [StringValue("errorCode_server_error")]SERVER_ERROR = 3,                 //操作失败
    [StringValue("errorCode_analyze_json_error")]ANALYZE_JSON_ERROR = 4, //处理数据错误
    /// <summary>
    /// DEVICE_NOT_FOUND ends the first client run at 5; the next client code jumps to 5001.
    /// </summary>
    [StringValue("errorCode_device_not_found")]DEVICE_NOT_FOUND = 5,

    /// <summary>
    /// Room and device codes start at 5001 and stay below 10000, so they cannot clash with the
    /// first server code.
    /// </summary>
    [StringValue("errorCode_connect_fail")]CONNECT_FAIL = 5001, //连接房间失败
    [StringValue("errorCode_connect_device_fail")]CONNECT_DEVICE_FAIL = 5002, //设备异常

    [StringValue("errorCode_user_not_login")]USER_NOT_LOGIN = 5003, //用户未登录
    /// <summary>
    /// USER_READY_START_GAME is 5004 while the server's USER_NOT_READY_START_GAME is 50004; the
    /// values differ by one digit, so check both when matching on raw numbers.
    /// </summary>
    [StringValue("errorCode_user_ready_start_game")]USER_READY_START_GAME = 5004, //已经入座(进入开始游戏状态)
    [StringValue("errorCode_user_ready_start_game_multi_delay")]USER_READY_START_GAME_MULTI_DELAY = 5005, //已经入座延迟过高转换混合链接
    [StringValue("errorCode_user_playing")]USER_PLAYING = 5006, //已经入座(游戏中)
    [StringValue("errorCode_user_not_playing")]USER_NOT_PLAYING = 5007, //没有游戏哦

    [StringValue("errorCode_room_state_error")]ROOM_STATE_ERROR = 5008, //房间状态错误
    [StringValue("errorCode_room_win_prize_time_out")]ROOM_WIN_PRIZE_TIME_OUT = 5009,  //领取超时

    [StringValue("errorCode_video_connect_error")]VIDEO_CONNECT_ERROR = 5010,  //视频断线

    //校验参数
    [StringValue("errorCode_app_id_empty")]APP_ID_EMPTY = 5011,
    /// <summary>
    /// 5011–5015 report request parameters that are empty or malformed.
    /// </summary>
    [StringValue("errorCode_app_version_empty")]APP_VERSION_EMPTY = 5012,
    [StringValue("errorCode_app_udid_empty")]APP_UUID_EMPTY = 5013,
    [StringValue("errorCode_app_refresh_token_empty")]APP_REFRESH_TOKEN_EMPTY = 5014,
    [StringValue("errorCode_app_json_error")]APP_JSON_ERROR = 5015,

    /// <summary>
    /// 5016–5019 cover the shipping-address form, one code per field: name, phone, email, address.
    /// </summary>
    [StringValue("errorCode_address_name_is_empty")]
    ADDRESS_NAME_IS_EMPTY = 5016, //请输?收件姓名

    [StringValue("errorCode_address_phone_is_empty")]
    ADDRESS_PHONE_IS_EMPTY = 5017, //请输?有效手机号
    [StringValue("errorCode_address_email_is_empty")]
    ADDRESS_EMAIL_IS_EMPTY = 5018, //请输?有效Email
    [StringValue("errorCode_address_is_empty")]
    ADDRESS_IS_EMPTY = 5019, //请输?收件地址

    /// <summary>
    /// 5020 and 5021 close the client band; a new client code must still stay below 10000.
    /// </summary>
    [StringValue("errorCode_backpack_product_not_selected")]
    BACKPACK_PRODUCT_NOT_SELECTED = 5020, //未选择商品
    [StringValue("errorCode_backpack_address_not_selected")]
    BACKPACK_ADDRESS_NOT_SELECTED = 5021, //未选择地址
    

    //Server	
    [StringValue("serverErrorCode_10000")]SERVER_ERROR_10000 = 10000, //[DEVICE-210000] 产品信息错误
    /// <summary>
    /// Each server member's key is serverErrorCode_ followed by its own value. The bracketed tag in
    /// its comment is that value with a service prefix and a leading 2: value 10001 appears as
    /// DEVICE-210001.
    /// </summary>
    [StringValue("serverErrorCode_10001")]SERVER_ERROR_10001 = 10001, //[DEVICE-210001] 设备非游戏中
    [StringValue("serverErrorCode_10002")]SERVER_ERROR_10002 = 10002, //[DEVICE-210002] STUN/TURN失败
    [StringValue("serverErrorCode_10003")]SERVER_ERROR_10003 = 10003, //[DEVICE-210003] 设备准备状态错误
    /// <summary>
    /// The numbers are not contiguous. 10004 and 10006, for example, have no member, so a reply
    /// carrying either casts to an unnamed value with no StringValue.
    /// </summary>
    [StringValue("serverErrorCode_10005")]SERVER_ERROR_10005 = 10005, //[DEVICE-210005] 设备处于游戏中状态
    [StringValue("serverErrorCode_10007")]SERVER_ERROR_10007 = 10007, //[DEVICE-210007] 设备不可移动
    [StringValue("serverErrorCode_10032")]SERVER_ERROR_10032 = 10032, //[DEVICE-210032] 设备暂时无法使用
    [StringValue("serverErrorCode_10099")]SERVER_ERROR_10099 = 10099, //[DEVICE-210099] 设备服务器错误
    /// <summary>
    /// 30001–30092 are login errors; the leading digit groups codes by service, as 1xxxx does for
    /// device errors.
    /// </summary>
    [StringValue("serverErrorCode_30001")]SERVER_ERROR_30001 = 30001, //[LOGIN-230001] E-mail 必填入
    [StringValue("serverErrorCode_30002")]SERVER_ERROR_30002 = 30002, //[LOGIN-230002] E-mail 不合法
    [StringValue("serverErrorCode_30003")]SERVER_ERROR_30003 = 30003, //[LOGIN-230003] E-mail 不存在
    [StringValue("serverErrorCode_30004")]SERVER_ERROR_30004 = 30004, //[LOGIN-230004] 用户状态错误
    [StringValue("serverErrorCode_30006")]SERVER_ERROR_30006 = 30006, //[LOGIN-230006] 密码错误达到上限
    [StringValue("serverErrorCode_30007")]SERVER_ERROR_30007 = 30007, //[LOGIN-230007] 密码必填入
    [StringValue("serverErrorCode_30009")]SERVER_ERROR_30009 = 30009, //[LOGIN-230009] Computer Id 不能为空
    [StringValue("serverErrorCode_30011")]SERVER_ERROR_30011 = 30011, //[LOGIN-230011] 游戏幣不足無法遊玩
    [StringValue("serverErrorCode_30013")]SERVER_ERROR_30013 = 30013, //[LOGIN-230013] Session Id 不能为空
    [StringValue("serverErrorCode_30014")]SERVER_ERROR_30014 = 30014, //[LOGIN-230014] token不能为空
    [StringValue("serverErrorCode_30016")]SERVER_ERROR_30016 = 30016, //[LOGIN-230016] 密碼错误
    [StringValue("serverErrorCode_30040")]SERVER_ERROR_30040 = 30040, //[LOGIN-230040] Third party service error
    [StringValue("serverErrorCode_30070")]SERVER_ERROR_30070 = 30070, //[LOGIN-230070] 填入的密码不一致
    [StringValue("serverErrorCode_30071")]SERVER_ERROR_30071 = 30071, //[LOGIN-230071] Code 错误
    [StringValue("serverErrorCode_30072")]SERVER_ERROR_30072 = 30072, //[LOGIN-230072] Session Id 错误
    [StringValue("serverErrorCode_30073")]SERVER_ERROR_30073 = 30073, //[LOGIN-230073] 此用户已绑定过邮件
    [StringValue("serverErrorCode_30074")]SERVER_ERROR_30074 = 30074, //[LOGIN-230074] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30075")]SERVER_ERROR_30075 = 30075, //[LOGIN-230075] 旧的密码错位
    [StringValue("serverErrorCode_30076")]SERVER_ERROR_30076 = 30076, //[LOGIN-230076] 新的密码错位
    [StringValue("serverErrorCode_30080")]SERVER_ERROR_30080 = 30080, //[LOGIN-230080] 过期的UUID
    /// <summary>
    /// 30081–30092 each get their own key even though their comments repeat one message, so each
    /// can be given its own localized text.
    /// </summary>
    [StringValue("serverErrorCode_30081")]SERVER_ERROR_30081 = 30081, //[LOGIN-230081] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30082")]SERVER_ERROR_30082 = 30082, //[LOGIN-230082] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30083")]SERVER_ERROR_30083 = 30083, //[LOGIN-230083] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30084")]SERVER_ERROR_30084 = 30084, //[LOGIN-230084] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30085")]SERVER_ERROR_30085 = 30085, //[LOGIN-230085] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30086")]SERVER_ERROR_30086 = 30086, //[LOGIN-230086] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30087")]SERVER_ERROR_30087 = 30087, //[LOGIN-230087] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30088")]SERVER_ERROR_30088 = 30088, //[LOGIN-230088] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30089")]SERVER_ERROR_30089 = 30089, //[LOGIN-230089] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30090")]SERVER_ERROR_30090 = 30090, //[LOGIN-230090] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30091")]SERVER_ERROR_30091 = 30091, //[LOGIN-230091] 此 E-mail 已被使用
    [StringValue("serverErrorCode_30092")]SERVER_ERROR_30092 = 30092, //[LOGIN-230092] 此 E-mail 已被使用
    [StringValue("serverErrorCode_40403")]SERVER_ERROR_40403 = 40403, //[包含ID资料]找不到邮件
    /// <summary>
    /// The 5000x codes keep the serverErrorCode_ key pattern but take descriptive names. Code that
    /// matches ROOM_RESERVE_FULL therefore still matches server value 50001.
    /// </summary>
    [StringValue("serverErrorCode_50001")]ROOM_RESERVE_FULL = 50001, //预约已满
    [StringValue("serverErrorCode_50002")]USER_NOT_ENOUGHT_COIN = 50002, //金币不足
    [StringValue("serverErrorCode_50003")]USER_NOT_BOOKING = 50003, //用户尚未预约
    [StringValue("serverErrorCode_50004")]USER_NOT_READY_START_GAME = 50004, //用户尚未入坐
    [StringValue("serverErrorCode_50005")]ROOM_OTHERS_PLAYING = 50005, //停止预约后，有其他人预约
    /// <summary>
    /// 6xxxx are cashier and transaction errors, whose tags read CASHIER-26xxxx.
    /// </summary>
    [StringValue("serverErrorCode_60001")]SERVER_ERROR_60001 = 60001, //[CASHIER-260001] 交易ID不能为空
    [StringValue("serverErrorCode_60002")]SERVER_ERROR_60002 = 60002, //[CASHIER-260002] 商品ID不能为空
    [StringValue("serverErrorCode_60003")]SERVER_ERROR_60003 = 60003, //[CASHIER-260003] 不支援的交易方式
    [StringValue("serverErrorCode_60004")]SERVER_ERROR_60004 = 60004, //[CASHIER-260004] 此商品已失效
    [StringValue("serverErrorCode_60005")]SERVER_ERROR_60005 = 60005, //[CASHIER-260005] 已存在该交易
    [StringValue("serverErrorCode_60006")]SERVER_ERROR_60006 = 60006, //[CASHIER-260006] 交易不存在
    [StringValue("serverErrorCode_60007")]SERVER_ERROR_60007 = 60007, //[CASHIER-260007] transactionId 格式错误
    [StringValue("serverErrorCode_60008")]SERVER_ERROR_60008 = 60008, //[CASHIER-260008] transactionReceipt 格式错误
    [StringValue("serverErrorCode_60040")]SERVER_ERROR_60040 = 60040, //[CASHIER-260040] 向第三方平台发送请求时发生错误
    [StringValue("serverErrorCode_60055")]SERVER_ERROR_60055 = 60055, //[CASHIER-260055] 数据解析
    /// <summary>
    /// 7xxxx are redeem-code errors: a missing code, a code already used, or a code outside its
    /// month.
    /// </summary>
    [StringValue("serverErrorCode_70001")]SERVER_ERROR_70001 = 70001, //[EXCHANGE-270001] 兑换码不存在
    [StringValue("serverErrorCode_70002")]SERVER_ERROR_70002 = 70002, //[EXCHANGE-270002] 该兑换码已被使用
    [StringValue("serverErrorCode_70003")]SERVER_ERROR_70003 = 70003, //[EXCHANGE-270003] 不是当月的兑换码
    /// <summary>
    /// 8xxxx are room errors, from room lookup through reservations, machine maintenance and refill
    /// states to game timing.
    /// </summary>
    [StringValue("serverErrorCode_80001")]SERVER_ERROR_80001 = 80001, //[ROOM-280001] 请输入房间編號
    [StringValue("serverErrorCode_80002")]SERVER_ERROR_80002 = 80002, //[ROOM-280002] 房间编号格式
    [StringValue("serverErrorCode_80003")]SERVER_ERROR_80003 = 80003, //[ROOM-280003] 房间不存在
    [StringValue("serverErrorCode_80004")]SERVER_ERROR_80004 = 80004, //[ROOM-280004] 房间不对外公开
    [StringValue("serverErrorCode_80005")]SERVER_ERROR_80005 = 80005, //[ROOM-280005] 该房间已有人员预约
    [StringValue("serverErrorCode_80006")]SERVER_ERROR_80006 = 80006, //[ROOM-280006] 预约广播无法寄送
    [StringValue("serverErrorCode_80007")]SERVER_ERROR_80007 = 80007, //[ROOM-280007] 兑奖广播无法寄送
    [StringValue("serverErrorCode_80008")]SERVER_ERROR_80008 = 80008, //[ROOM-280008] 此房间不能注册提早通知
    [StringValue("serverErrorCode_80009")]SERVER_ERROR_80009 = 80009, //[ROOM-280009] 提早通知时间是必填项
    [StringValue("serverErrorCode_80010")]SERVER_ERROR_80010 = 80010, //[ROOM-280010] 没有在等待的房间
    [StringValue("serverErrorCode_80020")]SERVER_ERROR_80020 = 80020, //[ROOM-280020] 机台正在维修中请稍后再进入游戏
    [StringValue("serverErrorCode_80021")]SERVER_ERROR_80021 = 80021, //[ROOM-280021] 机台游戏幣已排空,请先补充游戏币继续游戏
    [StringValue("serverErrorCode_80022")]SERVER_ERROR_80022 = 80022, //[ROOM-280022] 该机台景品已被抓完，请先补充景品
    [StringValue("serverErrorCode_80023")]SERVER_ERROR_80023 = 80023, //[ROOM-280023] 景品易抓模式已开启，值班请稍等数分钟再尝试。
    [StringValue("serverErrorCode_80050")]SERVER_ERROR_80050 = 80050, //[ROOM-280050] 尚无进行游戏的资讯
    [StringValue("serverErrorCode_80051")]SERVER_ERROR_80051 = 80051, //[ROOM-280051] 游戏时间已超过
    /// <summary>
    /// 99999 appears before 81001–81005 in the source. Order does not affect values, because every
    /// member here sets its number explicitly.
    /// </summary>
    [StringValue("serverErrorCode_99999")]SERVER_ERROR_99999 = 99999, //未定义错误
    /// <summary>
    /// 81001–81005 follow the serverErrorCode_ key pattern but cover payment verification, user
    /// cancellation and Braintree responses.
    /// </summary>
    [StringValue("serverErrorCode_81001")]PAY_SERVER_ERROR = 81001, //支付校验服务器错误
    [StringValue("serverErrorCode_81002")]PAY_SERVER_RESPONSE_ERROR = 81002, //支付校验服务器响应错误
    [StringValue("serverErrorCode_81003")]PAY_USER_CANCEL = 81003, //用户取消支付
    [StringValue("serverErrorCode_81004")]PAY_BRAINTREE_RESPONSE_ERROR =81004, //Braintree服务器响应错误
    /// <summary>
    /// Since values are explicit, a new member needs a fresh number. C# accepts a repeated value
    /// without complaint, and the two members would then compare equal.
    /// </summary>
    [StringValue("serverErrorCode_81005")]PAY_BRAINTREE_ACCESS_TOKEN_ERROR = 81005, //Braintree服务器获取Client_Token错误
    
    
    /// <summary>
    /// API codes are the API number times 100: apiErrorCode_10001 becomes 1000100. This lifts them
    /// above 99999 and keeps them apart from five-digit server codes with the same digits, such as
    /// SERVER_ERROR_10001.
    /// </summary>
    [StringValue("apiErrorCode_10001")]API_RESPONSE_ERROR_10001 = 1000100, //内部服务器上报错误
    [StringValue("apiErrorCode_10002")]API_RESPONSE_ERROR_10002 = 1000200, //内部服务器输入错误
    [StringValue("apiErrorCode_10003")]API_RESPONSE_ERROR_10003 = 1000300, //内部错误
    [StringValue("apiErrorCode_10004")]API_RESPONSE_ERROR_10004 = 1000400, //内部服务器管理员错误
    [StringValue("apiErrorCode_10005")]API_RESPONSE_ERROR_10005 = 1000500, //内部服务器管理员权限错误
    [StringValue("apiErrorCode_10006")]API_RESPONSE_ERROR_10006 = 1000600, //内部服务器用户错误
    [StringValue("apiErrorCode_10007")]API_RESPONSE_ERROR_10007 = 1000700, //内部服务器要求身份验证认证错误
    [StringValue("apiErrorCode_10008")]API_RESPONSE_ERROR_10008 = 1000800, //内部服务器Auth错误
    [StringValue("apiErrorCode_10009")]API_RESPONSE_ERROR_10009 = 1000900, //内部服务器Token错误
    [StringValue("apiErrorCode_10010")]API_RESPONSE_ERROR_10010 = 1001000, //内部服务器Computer错误
    [StringValue("apiErrorCode_10011")]API_RESPONSE_ERROR_10011 = 1001100, //内部服务器密码错误
    /// <summary>
    /// The same scaling holds in every group: 20001 × 100 = 2000100. The key always keeps the
    /// unscaled number.
    /// </summary>
    [StringValue("apiErrorCode_20001")]API_RESPONSE_ERROR_20001 = 2000100, //内部服务器不支持的Http验证
    [StringValue("apiErrorCode_20002")]API_RESPONSE_ERROR_20002 = 2000200, //内部服务器未要求身份验证认证错误
    [StringValue("apiErrorCode_20003")]API_RESPONSE_ERROR_20003 = 2000300, //内部服务器Auth不正确错误
    [StringValue("apiErrorCode_20004")]API_RESPONSE_ERROR_20004 = 2000400, //内部服务器access_token不正确错误
    [StringValue("apiErrorCode_20005")]API_RESPONSE_ERROR_20005 = 2000500, //内部服务器 Resource Owner Password Credentials 授权错误
    [StringValue("apiErrorCode_20006")]API_RESPONSE_ERROR_20006 = 2000600, //内部服务器网站Token不正确错误
    [StringValue("apiErrorCode_20007")]API_RESPONSE_ERROR_20007 = 2000700, //内部服务器网站HTTP方法错误
    [StringValue("apiErrorCode_20008")]API_RESPONSE_ERROR_20008 = 2000800, //内部服务器网站计算器ID不正确错误
    [StringValue("apiErrorCode_20009")]API_RESPONSE_ERROR_20009 = 2000900, //内部服务器封锁错误密码超过规定错误
    [StringValue("apiErrorCode_20010")]API_RESPONSE_ERROR_20010 = 2001000, //内部服务器拒绝访问错误
    [StringValue("apiErrorCode_20011")]API_RESPONSE_ERROR_20011 = 2001100, //内部服务器HTTP的 Accept-Language 请求中必须要求语系的错误
    [StringValue("apiErrorCode_20012")]API_RESPONSE_ERROR_20012 = 2001200, //内部服务器HTTP的 Accept-Language 请求中的语系无效的错误
    /// <summary>
    /// 3000100 and 3000400 are the only 3xxxx API codes listed; other 300xx API numbers have no
    /// member.
    /// </summary>
    [StringValue("apiErrorCode_30001")]API_RESPONSE_ERROR_30001 = 3000100, //内部服务器显示 E-mail 遗失的错误
    [StringValue("apiErrorCode_30004")]API_RESPONSE_ERROR_30004 = 3000400, //内部服务器无效用户错误
    /// <summary>
    /// 40001–40006 cover orders, receipts and third-party payment binding; 40005 × 100 = 4000500.
    /// </summary>
    [StringValue("apiErrorCode_40001")]API_RESPONSE_ERROR_40001 = 4000100, //订单错误
    [StringValue("apiErrorCode_40002")]API_RESPONSE_ERROR_40002 = 4000200, //凭证/收据不正确错误
    [StringValue("apiErrorCode_40003")]API_RESPONSE_ERROR_40003 = 4000300, //表示该项目不存在的错误
    [StringValue("apiErrorCode_40004")]API_RESPONSE_ERROR_40004 = 4000400, //错误类型查询第三方支付绑定
    [StringValue("apiErrorCode_40005")]API_RESPONSE_ERROR_40005 = 4000500, //订单重复错误
    [StringValue("apiErrorCode_40006")]API_RESPONSE_ERROR_40006 = 4000600, //第三方支付错误
    /// <summary>
    /// This member's StringValue is display text, not an apiErrorCode_ key like its neighbours. Its
    /// value follows the same scaling: 40011 × 100 = 4001100.
    /// </summary>
    [StringValue("收據驗証失敗")] API_RESPONSE_ERROR_40011 = 4001100, //收據驗証失敗
}
