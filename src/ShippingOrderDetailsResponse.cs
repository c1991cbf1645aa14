/*
 * Full shipping order: recipient contact and address, type, remark, order number, timestamps and
 * the list of OrderItems; ShippingOrderResponse is the same record without userId, remark and
 * items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShippingOrderDetailsResponse
{
    public string id;
    public string userId;
    public long createTime;
    public long updateTime;
    public string fullName;
    public string phone;
    public string email;
    public string type;
    public string address;
    public string remark;
    public string orderNo;
    public List<OrderItems> orderItems;
}
