/*
 * Bridges to the Android drop-in plugin. DropIn keeps the caller's delegate and gives the plugin
 * this GameObject's name and the "braintree_callback" method name, so the plugin's reply comes
 * back through braintree_callback to that delegate.
 */
using UnityEngine;

// What DropIn's caller gets: the plugin's result string.
public delegate void PrirotixBraintreeDelegate(string result);

public class Braintree : MonoBehaviour {
	protected static Braintree _inst;
	private PrirotixBraintreeDelegate myDelegate;

	void Start(){
		_inst = this;
	}

	//取得breantree物件實體
	public static Braintree getInstance()
	{
		// _inst stays null until Start runs, so an earlier caller gets null after this error log.
		if (_inst == null) {
			Debug.LogError ("請先把Braintree.prefab拉入Scene。");
		}
		return _inst;
	}

	public void DropIn(float amount, int product_id, string bearer, PrirotixBraintreeDelegate callback = null){
		myDelegate = callback;
		string payUrl = URLManager.GetPayUrl();
		//////////////////////////  Android  ///////////////////////////
		AndroidJavaClass jc = new AndroidJavaClass("com.prirotix.braintreeplugin.BraintreePlugin");
		jc.CallStatic("BraintreeDropIn", payUrl, this.gameObject.name, "braintree_callback", amount, product_id, bearer);
	}

	//braintree callback
	public void braintree_callback(string result)
	{
		Debug.Log(result);
		if (myDelegate != null) {
			myDelegate (result);
		}
	}
}
