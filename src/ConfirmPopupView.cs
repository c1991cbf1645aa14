/*
 * Confirm popup whose buttonText setter labels the confirm button, finding its Text by path if
 * none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopupView : PopupView
{
	public Text textButton;

	public string buttonText
	{
		set
		{
			if (textButton == null)
			{
				textButton = base.transform.Find("PopupDialog/ImageBottom/ButtonConfirm/Text").GetComponent<Text>();
			}
			textButton.text = value;
		}
	}
}
