/// <summary>
/// Platform-neutral web view contract. LoadUrl sets up the view with a receiving GameObject name
/// and a URL; the other methods show, script, register message names for, close or destroy that
/// view.
/// </summary>
public abstract class WebView
{
	public abstract void LoadUrl(string uniWebViewObjName, string urlStr);

	public abstract void ShowUiWebView();

	public abstract void EvaluateJS(string js);

	public abstract void AddScriptMessageName(string selectorFromGameOjectName, string selectorName);

	public abstract void Destroy();

	public abstract void Close();
}
