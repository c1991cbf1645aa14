/*
 * Popup with yes and no buttons whose labels are set through setters; each setter finds its
 * button's Text child by fixed path when none was assigned, then writes the value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class YesNoPopupView : PopupView
{

    public Text textYesButton;

	public string yesButtonText{
		set {
            if (textYesButton == null) {
                textYesButton = transform.Find ("PopupDialog/ImageBottom/ButtonLayoutGroup/ButtonYes/Text").GetComponent<Text> ();
			}

            textYesButton.text = value;
		}
	}
	public Text textNoButton;

	public string noButtonText{
		set {
			if (textNoButton == null) {
				textNoButton = transform.Find ("PopupDialog/ImageBottom/ButtonLayoutGroup/ButtonNo/Text").GetComponent<Text> ();
			}

			textNoButton.text = value;
		}
	}
}
