/*
 * Android web view that forwards each call to a Java plugin object through AndroidJavaObject.
 * LoadUrl creates that object, so it must run before the other methods, which all call through
 * webView.
 */
using UnityEngine;

public class UiWebViewAndroidAdapter : WebView
{
    private AndroidJavaObject webView;

    public UiWebViewAndroidAdapter() {

    }

    public override void LoadUrl(string uniWebViewObjName, string urlStr)
    {
        if (webView != null)
        {
            // The old reference is dropped before creating a new one, so every load starts on a
            // fresh plugin instance.
            webView = null;
        }
        Debug.Log("android javaObject init ....");
        webView = new AndroidJavaObject("com.uiwebview.UiWebViewPlugin");
        // The plugin gets the GameObject name and the URL together at creation.
        webView.Call("UIWebViewInit", uniWebViewObjName, urlStr);
    }

    /// <summary>
    /// Every method from here on throws if LoadUrl has not run yet, because webView is still null.
    /// </summary>
    public override void ShowUiWebView()
    {
        webView.Call("UIWebViewShowWebView");
    }

    public override void EvaluateJS(string js)
    {
        webView.Call("UIWebViewEvaluateJS", js);
    }

    public override void AddScriptMessageName(string selectorFromGameOjectName, string selectorName)
    {
        webView.Call("UIWebViewAddScriptMessageName", selectorFromGameOjectName, selectorName);
    }

    public override void Destroy()
    {
        webView.Call("UIWebViewDestroy");
    }

    public override void Close()
    {
        webView.Call("UIWebViewClose");
    }
}
