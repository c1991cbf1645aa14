/*
 * Serializable data holders for a shipping order. The details form adds a remark and an item list.
 */
using System.Collections.Generic;


[System.Serializable]
public class ShippingOrderDetails
{
    public string id;
    public long createTime;
    public long updateTime;
    public string fullName; //用戶名
    public string phone;//用戶手機號碼
    public string email;//郵箱
    public string type;//寄送運營商
    public string address;//寄送地址
    public string remark;//備註
    public string orderNo;//單號
    /// <summary>
    /// Static, so every ShippingOrderDetails shares one list. GetOrderItems creates it on first
    /// use, and it is not held per instance.
    /// </summary>
    static List<OrderItems> _orderItems;
    public static List<OrderItems> GetOrderItems() {
        if (_orderItems == null)
        {
            _orderItems = new List<OrderItems>();
        }
        return _orderItems;
        }
}

[System.Serializable]
public class ShippingOrder
{
    public string id;
    public long createTime;
    public long updateTime;
    public string fullName; //用戶名
    public string phone;//用戶手機號碼
    public string email;//郵箱
    public string type;//寄送運營商
    public string address;//寄送地址
    public string orderNo;//單號 
}
