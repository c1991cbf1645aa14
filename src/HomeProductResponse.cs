/*
 * Product record that ProductListResponse lists and GetProductResponse wraps, including device
 * number, device id and status fields.
 */
using System;

[Serializable]
public class HomeProductResponse: BaseResponse
{
    public long id;
    public int price;
    public int recover;
    /// <summary>
    /// Initialized to -1, so an object created without a discount value holds -1 instead of 0.
    /// </summary>
    public int discount = -1;
    public string name;
    public long createTime;
    public long updateTime;
    public string thumbnail;
    public string detailPicture;

    public string deviceNo;
    public long deviceId;
    public string status;
    public string productNo;
}
