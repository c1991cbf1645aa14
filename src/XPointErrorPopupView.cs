/*
 * Error popup with a settable confirm button label, whose GoToXPTio opens the URL from
 * URLManager.GetXPTioUrl outside the app.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class XPointErrorPopupView : PopupView
{
    public Text textButton;

    public string buttonText{
		set{
            if (textButton == null)
            {
                textButton = transform.Find ("PopupDialog/ImageBottom/ButtonConfirm/Text").GetComponent<Text> ();
			}

            textButton.text = value;
		}
	}

	public void GoToXPTio(){
        Application.OpenURL(URLManager.GetXPTioUrl());
	}
}
