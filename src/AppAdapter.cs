/*
 * Bridges the live-game service to the game's command system and to HTTP requests. Outgoing
 * commands are reduced to a name and send-data string, or to a control type, and handed to
 * LiveGameService. Incoming messages arrive through the callbacks registered in Init, are rebuilt
 * into commands by CommandsHandler.GetCommand, and are then dispatched. All three HTTP calls go
 * through HttpHelper and share one response handler, which turns the status code into a success
 * flag or into a forced logout.
 */
using System;
using System.Collections.Generic;
using LiveGameSDK;
using LiveGameSDK.Protocol;
using UnityEngine;
using static LiveGameSDK.LiveGameEnums;

public class AppAdapter : BaseAdapter
{
    static Action hp;

    #region Common

    /// <summary>
    /// Init subscribes this instance's handlers to the static LiveGameService events, so messages
    /// can arrive as soon as construction ends.
    /// </summary>
    public AppAdapter()
    {
        // 相关初始化
        Init();
    }

    public override void SendMessage(BaseCommand command)
    {
        SendMessage(command.name, command.GetSendData());
    }

    public override void SendControl(ControlCommand command)
    {
        SendControl(command.controlType);
    }

    /// <summary>
    /// 消息接收中心
    /// </summary>
    /// <param name="command"></param>
    protected override void ReceviceMessage(BaseCommand command)
    {
        // When the main-thread dispatcher is ready, the command is queued so its handler runs on
        // the main thread. Otherwise it runs at once on the calling thread, and any exception it
        // throws is logged.
        if (UnityThread.ThreadCenter.initialized)
        {
            UnityThread.ThreadCenter.QueueOnMainThread(() => { CommandsHandler.CommandInvoke(command); });
        }
        else
        {
            try
            {
                CommandsHandler.CommandInvoke(command);
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("CommandInvoke error:{0}", e.ToString()));
            }
        }
    }

    #endregion

    #region Http

    public override void GetHttp(string url, Action<bool, string> responseData)
    {
        HttpHelper.Instance().RequestUrl(url, (code, content) => { HttpResponse(code, content, responseData); });
    }

    public override void GetHttp(string url, Dictionary<string, string> headerParas, Action<bool, string> responseData)
    {
        // The GET and POST overloads differ only in the body and in the final flag passed to
        // RequestUrl.
        HttpHelper.Instance().RequestUrl(url, headerParas, null, (code, content) => { HttpResponse(code, content, responseData); }, false);
    }

    public override void PostHttp(string url, Dictionary<string, string> headerParas, string body, Action<bool, string> responseData)
    {
        HttpHelper.Instance().RequestUrl(url, headerParas, body, (code, content) => { HttpResponse(code, content, responseData); }, true);
    }

    #endregion

    #region OutInternet

    protected override void SendMessage(string cmd, string data)
    {
        LiveGameService.SendMessage(cmd, data);
    }

    protected override void SendControl(EMLiveGameControl controlType)
    {
        LiveGameService.Sendcontrol(controlType);
    }

    /// <summary>
    /// The message callback enters here. It turns raw cmd, data and code into a BaseCommand and
    /// passes it to the protected dispatcher.
    /// </summary>
    public override void ReceviceMessage(string cmd, string data, int code)
    {
        ReceviceMessage(CommandsHandler.GetCommand(cmd, data, code));
    }

    #endregion

    #region Protected

    protected void Init()
    {
        // 回调注册
        LiveGameService.liveGameConnectStatusCallback += LiveGameService_LiveGameConnectStatusCallback;
        LiveGameService.liveGameErrorCallback += LiveGameService_LiveGameErrorCallback;
        LiveGameService.liveGameMessageReceivedCallback += LiveGameService_LiveGameMessageReceivedCallback;
        LiveGameService.liveGameSyncTimeCallback += LiveGameService_LiveGameSyncTimeCallback;
    }

    /// <summary>
    /// On 401 the user is logged out, the stored login info is replaced with an empty
    /// AccRefResponse, and the login popup opens; responseData is never invoked in that case. Any
    /// other code calls back with true only for exactly 200. For example, 204 or 500 gives false
    /// together with the content.
    /// </summary>
    void HttpResponse(long code, string content, Action<bool, string> responseData)
    {
        if (code == 401)
        {
            UserManager.Logout(() => { });
            UserManager.SetUserLoginInfo(new AccRefResponse());
            Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.LoginPopup);
            return;
        }

        responseData?.Invoke(code == 200 ? true : false, content);
    }

    #endregion

    #region Callbaecks

    private void LiveGameService_LiveGameConnectStatusCallback(int status)
    {
        LogHelper.Info($"connect status = {status}");
    }

    private void LiveGameService_LiveGameMessageReceivedCallback(string cmd, string data, int code)
    {
        /* 在这个回调里面可以取到xmpp发过来的协议数据 走cmd分发 */
        ReceviceMessage(cmd, data, code);
    }

    /// <summary>
    /// Server errors are only logged; they never reach CommandsHandler.
    /// </summary>
    private void LiveGameService_LiveGameErrorCallback(int errCode, EMLiveGameMessageAck msgType)
    {
        /* 错误回调 可以看到服务器是否返回错误 走服务器 ack 推送的 错误数据*/
        LogHelper.Info($"an error  code:{errCode} type:{msgType}");
    }

    private void LiveGameService_LiveGameSyncTimeCallback(int delayTime)
    {
        /* 服务器同步给 客户端的时间 延迟时间 */
    }

    #endregion
}
