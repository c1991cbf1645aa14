using UnityEngine;
using UnityEngine.UI;

public class ShippingOrderListItemRemark : MonoBehaviour
{
    public Text       remarkText;

    /// <summary>
    /// Initlal the information here 
    /// </summary>
    public void SetInformation(string remark)
    {
        remarkText.text = remark;
    }


}
