/*
 * The price range in GroupPopupView: two inputs that edit the price grouping's minPrice and
 * maxPrice, and ProductManager's, which the search reads. A bad value shows its tip and is put back.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupPriceFliterItem : MonoBehaviour
{
    Grouping _grouping;

    public Text textTitle;
    public InputField inputMinPrice;
    public InputField inputMaxPrice;

    public Grouping grouping
    {
        set
        {
            _grouping = value;
            UpdateContent();
        }
    }

    private void UpdateContent()
    {
        textTitle.text = _grouping.name;
        inputMinPrice.text = _grouping.minPrice.ToString();
        inputMaxPrice.text = _grouping.maxPrice.ToString();
    }

    public void OnMinPriceEndEdit(string text)
    {
        int price;
        // Text that is not a whole number, or that is negative, shows the min tip. A value above
        // the current max shows the range tip. Only an accepted value is written to both the
        // grouping and ProductManager.
        if (!int.TryParse(text, out price) || price < 0)
            TipManager.Instance().showTip(Localizable.GetString(EMLanguage.groupPriceMinError));
        else if (price > _grouping.maxPrice)
            TipManager.Instance().showTip(Localizable.GetString(EMLanguage.groupPriceError));
        else
            _grouping.minPrice = ProductManager.minPrice = price;
        // The inputs are always redrawn from the grouping, so rejected text is replaced by the
        // stored value and accepted text is re-rendered (for example, "007" shows as "7").
        UpdateContent();
    }

    public void OnMaxPriceEndEdit(string text)
    {
        int price;
        // The upper limit of 9999 is the same value that Reset restores as the max.
        if (!int.TryParse(text, out price) || price > 9999)
            TipManager.Instance().showTip(Localizable.GetString(EMLanguage.groupPriceMaxError));
        else if (price < _grouping.minPrice)
            TipManager.Instance().showTip(Localizable.GetString(EMLanguage.groupPriceError));
        else
            _grouping.maxPrice = ProductManager.maxPrice = price;
        UpdateContent();
    }

    public void Reset()
    {
        // Both the grouping and ProductManager are reset together, so the popup and the search
        // stay on the same range.
        _grouping.minPrice = ProductManager.minPrice = 0;
        _grouping.maxPrice = ProductManager.maxPrice = 9999;
        UpdateContent();
    }
}
