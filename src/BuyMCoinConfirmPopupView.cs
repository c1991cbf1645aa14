/*
 * Purchase confirm popup. Each setter finds its target under a fixed path when no reference is
 * assigned, then writes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMCoinConfirmPopupView : PopupView
{
	public Text textAmount;

	public GameObject safeMessage;

	public string amountText
	{
		set
		{
			if (textAmount == null)
			{
				textAmount = base.transform.Find("PopupDialog/ImageContent/ImageMessageBg/NormalMessage/MCoinAmount").GetComponent<Text>();
			}
			textAmount.text = value;
		}
	}

	public bool showSafeMessage
	{
		set
		{
			if (safeMessage == null)
			{
				// The fallback finds NormalMessage itself, the parent of MCoinAmount, so hiding it
				// hides the amount too.
				safeMessage = base.transform.Find("PopupDialog/ImageContent/ImageMessageBg/NormalMessage").gameObject;
			}
			safeMessage.SetActive(value);
		}
	}
}
