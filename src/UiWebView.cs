/*
 * Unity component that wraps a platform web view, loads pages in it and relays JavaScript messages
 * from the page to C# events. Awake creates the Android adapter, so LoadUrl, ShowUiWebView and
 * EvaluateJS need Awake to have run first. ShowUiWebView registers message names that match the
 * private handler methods below, passing this GameObject's name with them. Each handler that
 * receives a JSON message first raises webViewReceivedCallback with the raw text, then parses it
 * into AccRefResponse where needed, closes the web view and finally raises its own event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiWebView : MonoBehaviour
{
    public delegate void WebViewDidClosedDelegate();
    public delegate void WebViewLoginDelegate(AccRefResponse response);
    public delegate void WebViewBindingDelegate(AccRefResponse response);
    public delegate void WebViewReceivedDelegate(string message);
    public delegate void WebViewRedeemCodeDelegate();
    public delegate void WebViewSwitchUserDelegate(AccRefResponse response);
    public delegate void WebViewCloseDelegate();
    //加上event https://learn.unity.com/tutorial/events-delegates-and-c-sharp?uv=2018.3&projectId=5c514a00edbc2a0020694718#narrator-shape-5c84104fedbc2a0026f1f373

    public event WebViewDidClosedDelegate webViewDidClosedCallback;
    public event WebViewLoginDelegate webViewLoginCallback;
    public event WebViewBindingDelegate webViewBindingCallback;
    public event WebViewReceivedDelegate webViewReceivedCallback;
    public event WebViewRedeemCodeDelegate webViewRedeemCodeCallback;
    public event WebViewSwitchUserDelegate webViewSwitchUserCallback;
    public event WebViewCloseDelegate webViewCloseCallback;

    WebView webView;
    void Awake()
    {
        webView = new UiWebViewAndroidAdapter();
    }

    public void LoadUrl(string urlStr)
    {
        Debug.Log(string.Format(">>>> url str: {0} LoadUrl ...", urlStr));
        // The GameObject's name goes to the adapter with the URL, the same name under which the
        // script message names are registered.
        webView.LoadUrl(this.name, urlStr);
    }

    public void ShowUiWebView()
    {
        webView.ShowUiWebView();
        //添加js回調消息處理器
        AddScriptMessageName("ScanAction");
        //帳號登入
        AddScriptMessageName("mcWebLandingCb");
        //帳號綁定
        AddScriptMessageName("mcWebBindingCb");
        //partner取得accessToken
        AddScriptMessageName("accessToken");
        //兌換碼
        AddScriptMessageName("mcRedeemCodeSuccessCb");
        //切換用戶
        AddScriptMessageName("mcWebSwitchUserCb");
        //關閉網頁按鈕
        AddScriptMessageName("mcWebCloseCb");
    }

    public void EvaluateJS(string js)
    {
        webView.EvaluateJS(js);
    }

    void AddScriptMessageName(string selectorFromGameOjectName, string selectorName)
    {
        webView.AddScriptMessageName(selectorFromGameOjectName, selectorName);
    }

    /// <summary>
    /// Registers under this GameObject's name; the handler methods below carry exactly the
    /// registered message names.
    /// </summary>
    void AddScriptMessageName(string selectorName)
    {
        webView.AddScriptMessageName(this.name, selectorName);
    }

    /// <summary>
    /// Only raises webViewDidClosedCallback; it does not close the view itself.
    /// </summary>
    void Destroy()
    {
        Debug.Log(string.Format("obj: {0} destroy ...", this.name));
        // Every event is checked for null before it is raised, because invoking an event with no
        // subscribers throws NullReferenceException.
        if (webViewDidClosedCallback != null)
        {
            webViewDidClosedCallback();
        }
    }

    void Close()
    {
        Debug.Log(string.Format("obj: {0} Close ...", this.name));
        webView.Close();
    }

    #region eat js
    /// <summary>
    /// Registered in ShowUiWebView but only logs.
    /// </summary>
    void ScanAction()
    {
        Debug.Log("js ScanAction ...");
    }

    void mcWebLandingCb(string message)
    {
        if (webViewReceivedCallback != null)
        {
            webViewReceivedCallback(message);
        }
        Debug.Log(string.Format("js mcWebLandingCb message={0}", message));
        AccRefResponse response = JsonHelper.GetData<AccRefResponse>(message);
        // Close runs before webViewLoginCallback, so subscribers get the parsed response after the
        // view has closed.
        Close();
        if (webViewLoginCallback != null)
        {
            webViewLoginCallback(response);
        }        
    }

    void mcWebBindingCb(string message)
    {
        if (webViewReceivedCallback != null)
        {
            webViewReceivedCallback(message);
        }
        Debug.Log(string.Format("js mcWebBindingCb message={0}", message));
        AccRefResponse response = JsonHelper.GetData<AccRefResponse>(message);
        Close();
        if (webViewBindingCallback != null)
        {
            webViewBindingCallback(response);
        }
    }

    void mcWebSwitchUserCb(string message)
    {
        if (webViewReceivedCallback != null)
        {
            webViewReceivedCallback(message);
        }
        Debug.Log(string.Format("js mcWebBindingCb message={0}", message));
        AccRefResponse response = JsonHelper.GetData<AccRefResponse>(message);
        Close();
        if (webViewSwitchUserCallback != null)
        {
            webViewSwitchUserCallback(response);
        }
    }

    void mcWebCloseCb()
    {
        // Unlike the other handlers, this one takes no message and raises no
        // webViewReceivedCallback.
        Close();
        if (webViewCloseCallback != null) {
            webViewCloseCallback();
        }
    }

    void accessToken(string callback)
    {
        Debug.LogFormat("js accessToken & callback = {0}", callback);

        // Calls back into the page: with callback onToken and token abc this evaluates
        // onToken('abc'), the token coming from HttpHelper.access_token.
        webView.EvaluateJS(string.Format("{0}('{1}')", callback, HttpHelper.access_token));
    }

    void mcRedeemCodeSuccessCb(string message)
    {
        if (webViewReceivedCallback != null)
        {
            webViewReceivedCallback(message);
        }
        Debug.Log(string.Format("js mcRedeemCodeSuccessCb message={0}", message));
        // Nothing is parsed here; subscribers see the message only through
        // webViewReceivedCallback, before the view closes.
        Close();
        if (webViewRedeemCodeCallback != null)
        {
            webViewRedeemCodeCallback();
        }
    }

    #endregion
}
