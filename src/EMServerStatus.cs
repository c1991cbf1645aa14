/** 服务器状态
*/
public enum EMServerStatus
{
	/** 服务器离线 */
	EMServerOffLine,

	/** 服务器正常, 无异常，可以进行登录和注册 */
	EMServerNormal,

	/** 服务器版本过新，要求客户端更新 */
	EMServerVersionNewer,
}
