/*
 * Holds the account reference that UiWebView's login, binding and switch-user handlers parse from
 * web-view JavaScript messages.
 */
using System;

[Serializable]
public class AccRefResponse: BaseWebResponse
{
    public string xpt_acc_ref;
}
