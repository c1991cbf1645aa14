/*
 * Shipping order summary as listed in ShippingOrderListResponse, without the remark, user id and
 * item list.
 */
using System;

[Serializable]
public class ShippingOrderResponse
{
    public string id;
    public long createTime;
    public long updateTime;
    public string fullName;
    public string phone;
    public string email;
    public string type;
    public string address;
    public string orderNo;
}
