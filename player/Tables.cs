// The host's scene and prefab tables: what the scene files and prefabs would hold that the code
// needs beyond the engine's placeholders (object names, buttons' wiring, animator events).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Tables
{
    public const string PopupPath = "Prefabs/Popup/";

    public static void Register()
    {
        Host.Scenes["LaunchScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("Canvas").AddComponent<LaunchViewController>();
        };
        Host.Scenes["LoadingScene"] = () =>
        {
            new GameObject("Canvas").AddComponent<LoadingViewController>().transitionAnimator.gameObject.SetActive(false);
        };

        Popup<ConfirmPopupView>("ConfirmPopupView", Close("ButtonConfirm"));
        Popup<XPointErrorPopupView>("XPointErrorPopupView", Close("ButtonConfirm"));
        Popup<YesNoPopupView>("YesNoPopupView", Close("ButtonYes"), Close("ButtonNo"));
        Popup<LoginPopupView>("LoginPopupView", "ButtonRegister", "ButtonXpoint", "ButtonGuest", "ButtonRules", "ButtonPolicy");
    }

    // A button name marked to close its popup (OnButtonClickWithClose) rather than only report.
    static string Close(string name) { return "!" + name; }

    // A popup prefab: Canvas, CanvasGroup and an Animator whose "Close" animation ends in Close();
    // the dim background closes the popup; each named button reports to the view.
    static void Popup<T>(string name, params string[] buttons) where T : PopupView
    {
        Host.Prefabs[PopupPath + name] = () =>
        {
            var go = new GameObject(name);
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Animator>().Map("Close", "Close");
            T view = go.AddComponent<T>();
            view.buttonDimBg.name = "DimBg";
            Wire(view, view.buttonDimBg, true);
            foreach (string b in buttons)
            {
                var button = new GameObject(b.TrimStart('!')).AddComponent<Button>();
                button.transform.SetParent(go.transform, false);
                Wire(view, button, b.StartsWith("!"));
            }
            return go;
        };
    }

    static void Wire(PopupView view, Button button, bool close)
    {
        button.onClick.AddListener(() =>
        {
            if (close) view.OnButtonClickWithClose(button);
            else view.OnButtonClick(button);
        });
    }
}
