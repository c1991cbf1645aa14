/*
 * Envelope of errCode and errMessage whose data is a ShippingOrderListResponse: a total count and
 * a list of ShippingOrderResponse entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetShippingOrderResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public ShippingOrderListResponse data;
    #endregion
}

[Serializable]
public class ShippingOrderListResponse
{
    public int total;
    public List<ShippingOrderResponse> list;
}
