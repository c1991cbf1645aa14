/*
 * Success popup whose visuals follow the currency. Setting currency to XPT or MCOIN swaps the
 * icon, main image, effect sprites and sizes; any other non-null string leaves the view unchanged.
 * amountText writes the amount, finding its Text by path if none was assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyAndRecycleSuccessPopUpView : PopupView
{
	public Text textAmount;

	public Image currencyIcon;

	public Image imageBgEffect;

	public Image mainImage;

	public Image mainEffect;

	public Sprite XPTIconSprite;

	public Sprite MCOINIconSprite;

	public Sprite imageBgEffectSprite;

	public Sprite mainXPTSprite;

	public Sprite mainMCOINSprite;

	public Sprite imageXPTEffectSprite;

	public Sprite imageMCOINEffectSprite;

	private string _currency;

	public string currency
	{
		set
		{
			if (value != null)
			{
				_currency = value;
				UpdateContent();
			}
		}
	}

	public string amountText
	{
		set
		{
			if (textAmount == null)
			{
				// Transform.Find returns null when the path is absent, and calling GetComponent on
				// that null then throws.
				textAmount = base.transform.Find("PopupDialog/ImageBottom/Amount").GetComponent<Text>();
			}
			textAmount.text = value;
		}
	}

	private void UpdateContent()
	{
		// XPT hides the background effect by setting its alpha to 0, lifts it 114 units and sizes
		// the main image to 911x836.
		if (_currency == "XPT")
		{
			currencyIcon.sprite = XPTIconSprite;
			Color color = imageBgEffect.color;
			color.a = 0f;
			imageBgEffect.color = color;
			imageBgEffect.transform.localPosition = new Vector3(0f, 114f, 0f);
			mainImage.rectTransform.sizeDelta = new Vector2(911f, 836f);
			mainImage.sprite = mainXPTSprite;
			mainEffect.sprite = imageXPTEffectSprite;
		}
		else if (_currency == "MCOIN")
		{
			currencyIcon.sprite = MCOINIconSprite;
			Color color = imageBgEffect.color;
			color.a = 1f;
			imageBgEffect.color = color;
			imageBgEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
			imageBgEffect.sprite = imageBgEffectSprite;
			mainImage.sprite = mainMCOINSprite;
			mainImage.rectTransform.sizeDelta = new Vector2(479f, 479f);
			mainEffect.sprite = imageMCOINEffectSprite;
		}
	}
}
