/*
 * Defines what a transport adapter must provide. The public members send commands and controls,
 * make GET and POST requests that report a success flag and content, and accept raw incoming
 * messages. The protected members do the actual string-level sending and the command dispatch.
 * AppAdapter's public send methods reduce each command to these protected forms.
 */
using System;
using System.Collections.Generic;
using LiveGameSDK;
using static LiveGameSDK.LiveGameEnums;

public abstract class BaseAdapter
{
    #region Common

    public abstract void SendMessage(BaseCommand command);
    public abstract void SendControl(ControlCommand command);

    /// <summary>
    /// 消息接收中心
    /// </summary>
    /// <param name="command"></param>
    protected abstract void ReceviceMessage(BaseCommand command);

    #endregion

    #region Http

    public abstract void GetHttp(string url, Action<bool, string> responseData);
    public abstract void GetHttp(string url, Dictionary<string, string> headerParas, Action<bool, string> responseData);
    public abstract void PostHttp(string url, Dictionary<string, string> headerParas, string body, Action<bool, string> responseData);

    #endregion

    #region OutInternet

    protected abstract void SendMessage(string cmd, string data);
    protected abstract void SendControl(EMLiveGameControl controlType);

    /// <summary>
    /// 接受远程数据的咨询
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="data"></param>
    /// <param name="code"></param>
    public abstract void ReceviceMessage(string cmd, string data, int code);

    #endregion
}
