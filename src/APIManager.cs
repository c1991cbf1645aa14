/*
 * Sends game commands and HTTP requests through the adapter that AdapterFactory.GetAdapter()
 * returns. JsonHelper.GetData turns the raw response strings into typed objects. Every call shares
 * the static loading flag: SendCommand and each HTTP method raise it before handing work to the
 * adapter, and ReceiveCommand or the HTTP callbacks lower it. The HTTP overloads that take an
 * error callback send both success and failure through Response, which maps a failed or
 * unparseable reply to an EMErrorCode. A non-empty mockData string skips the adapter and is parsed
 * as if the server had returned it.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class APIManager
{
    #region 联机指令相关
    /// <summary>
    /// 发送指令API
    /// </summary>
    /// <param name="command"></param>
    /// 
    public static bool loading = false;
    /// <summary>
    /// Raises loading before sending. The flag stays up until ReceiveCommand clears it.
    /// </summary>
    public static void SendCommand(BaseCommand command)
    {
        loading = true;
        AdapterFactory.GetAdapter().SendMessage(command);
    }

    /// <summary>
    /// 发送控制指令
    /// </summary>
    /// <param name="command"></param>
    public static void SendControl(ControlCommand command)
    {
        // Unlike SendCommand, this leaves loading untouched.
        AdapterFactory.GetAdapter().SendControl(command);
    }

    /// <summary>
    /// 接受指令API
    /// </summary>
    /// <param name="command"></param>
    public static void ReceiveCommand(BaseCommand command)
    {
        // Lowers the flag that SendCommand raised, then runs the command's own success handling.
        loading = false;
        command.OnSuccess();
    }

    #endregion

    #region Http相关
    /// <summary>
    /// The bool tells the caller whether a non-null T reached it. T is null whenever the bool is
    /// false, whether the transport failed or the body did not parse.
    /// </summary>
    public static void GetHttp<T>(string url, Action<bool, T> responseAction) where T : class
    {
        loading = true;
        AdapterFactory.GetAdapter().GetHttp(url, (success, responseData) =>
        {
            if (success)
            {
                T response = JsonHelper.GetData<T>(responseData);
                if (responseAction != null && response != null)
                {
                    responseAction(true, response);
                }
                else
                {
                    LogHelper.Info("数据或方法为空");
                    if (responseAction != null)
                    {
                        responseAction(false, null);
                    }
                }
            }
            else
            {
                if (responseAction != null)
                {
                    responseAction(false, null);
                }
            }
            // Lowered only after the caller's action has run, so code inside responseAction still
            // sees loading as true.
            loading = false;
        });
    }

    public static bool getinfo;
    /// <summary>
    /// 网络请求API
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="headerParas"></param>
    /// <param name="responseAction"></param>
    /// <param name="errorAction"></param>
    /// <param name="mockData"></param>
    public static void GetHttp<T>(string url, Dictionary<string, string> headerParas, Action<T> responseAction, Action<EMErrorCode> errorAction, string mockData = null) where T : class
    {
        loading = true;
        // Mock data is parsed synchronously, so the response action runs before this method
        // returns and loading is cleared at once.
        if (!string.IsNullOrEmpty(mockData))
        {
            Response(true, mockData, responseAction, errorAction);
            loading = false;
            return;
        }
        AdapterFactory.GetAdapter().GetHttp(url, headerParas, (success, responseData) =>
        {
            if(url == "https://webapp-stg.example/base/bag/order/570270546676289536")
            {
                getinfo = true;
            }
            Response(success, responseData, responseAction, errorAction);
            loading = false;
        });
    }

    public static void PostHttp<T>(string url, Dictionary<string, string> headerParas, string body, Action<T> responseAction, Action<EMErrorCode> errorAction, string mockData = null) where T : class
    {
        loading = true;
        if (!string.IsNullOrEmpty(mockData))
        {
            Response(true, mockData, responseAction, errorAction);
            loading = false;
            return;
        }
        AdapterFactory.GetAdapter().PostHttp(url, headerParas, body, (success, responseData) =>
        {
            Response(success, responseData, responseAction, errorAction);
            loading = false;
        });
    }
    #endregion

    #region 响应处理
    /// <summary>
    /// Used by the GetHttp overload that takes headers and by PostHttp. On success, a null parse
    /// result or a missing responseAction becomes ANALYZE_JSON_ERROR.
    /// </summary>
    private static void Response<T>(bool success, string data, Action<T> responseAction, Action<EMErrorCode> errorAction) where T : class
    {
        if (success)
        {
            T response = JsonHelper.GetData<T>(data);
            if (responseAction != null && response != null)
            {
                responseAction(response);
            }
            else
            {
                LogHelper.Info("数据或方法为空");
                if (errorAction != null)
                {
                    errorAction(EMErrorCode.ANALYZE_JSON_ERROR);
                }
            }
        }
        else
        {
            // The failure body is parsed as well, because a server errCode inside it replaces the
            // default REQUEST_ERROR.
            T response = JsonHelper.GetData<T>(data);
            if (errorAction != null)
            {
                EMErrorCode code = EMErrorCode.REQUEST_ERROR;
                if (response != null)
                {
                    BaseResponse baseResponse = response as BaseResponse;
                    if (baseResponse.errCode > 0)
                    {
                        // Scales server codes into the EMErrorCode range: errCode 3 becomes the
                        // value 300, which is broadcast before errorAction receives it.
                        code = (EMErrorCode)(baseResponse.errCode * 100);
                        SimpleBroadcastEvent.ReceiveErrorMessage(code);
                    }
                }
                errorAction(code);
            }
        }
    }

	#endregion

}
