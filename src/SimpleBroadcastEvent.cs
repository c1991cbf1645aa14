/*
 * App-wide static events, each with one raise method, for model and category updates, error codes,
 * popup closing, login success and verified purchases. Each raise method calls subscribers only
 * when at least one is attached, so raising with none does nothing. Because the events are static,
 * a subscriber stays referenced until it unsubscribes, as PopupController does in OnDestroy.
 */
using UnityEngine;

public static class SimpleBroadcastEvent
{
    public delegate void OnModelUpdate();
    public static event OnModelUpdate eventOnModelUpdate;
    public static void ModelUpdated()
    {
        if (eventOnModelUpdate != null) eventOnModelUpdate();
    }

    public delegate void OnReceiveErrorMessage(EMErrorCode errorCode);
    public static event OnReceiveErrorMessage eventOnReceiveErrorMessage;
    public static void ReceiveErrorMessage(EMErrorCode errorCode)
    {
        if (eventOnReceiveErrorMessage != null) eventOnReceiveErrorMessage(errorCode);
    }

    public delegate void OnCategoryUpdate();
    public static event OnCategoryUpdate eventOnCategoryUpdate;
    public static void CategoryUpdated()
    {
        if (eventOnCategoryUpdate != null) eventOnCategoryUpdate();
    }

    public delegate void ClosePopup(bool instantClose);
    public static event ClosePopup eventClosePopup;
    /// <summary>
    /// Callers that leave out the flag send false.
    /// </summary>
    public static void PopupClose(bool instantClose = false)
    {
        if (eventClosePopup != null) eventClosePopup(instantClose);
    }

    public delegate void OnUserLoginSuccess();
    public static event OnUserLoginSuccess eventOnUserLoginSuccess;
    public static void UserLoginSuccessed()
    {
        if (eventOnUserLoginSuccess != null) eventOnUserLoginSuccess();
    }

    public delegate void OnVerifyReceiptSuccess(string productId);
    public static event OnVerifyReceiptSuccess eventOnVerifyReceiptSuccess;
    public static void VerifyReceiptSuccessed(string productId)
    {
        if (eventOnVerifyReceiptSuccess != null) eventOnVerifyReceiptSuccess(productId);
    }
}
