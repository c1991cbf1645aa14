/*
 * Envelope of errCode, errMessage and one ShippingOrderDetailsResponse as data.
 */
using System;

[Serializable]
public class GetShippingOrderDetailsResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public ShippingOrderDetailsResponse data;
    #endregion
}
