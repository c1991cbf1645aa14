/** 玩家对象状态
*/
public enum EMPlayState
{   
	/// <summary>
	/// Values run 0–9 in declared order, so reordering members changes their numbers.
	/// </summary>
	EMPLAY_NULL,            //未连接
	EMPLAY_CONNECTING,      //正在连接
	EMPLAY_CONNECTED, 	    //已连接
	EMPLAY_BOOKING, 	    //已预约
	EMPLAY_READY_START, 	//已开始
	EMPLAY_PLAY_WAITTING, 	//正在等待扭蛋开始
	EMPLAY_PLAYING, 	    //正在玩
	EMPLAY_DOWN_COMPLETED,  //已下爪
	EMPLAY_RESULT_WAITTING,	//等待结果
	EMPLAY_RESULT_WIN, 	   	//获得
}
