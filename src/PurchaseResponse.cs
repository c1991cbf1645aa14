/*
 * Purchase count for one product id, inheriting the BaseResponse fields.
 */
using System;

[Serializable]
public class PurchaseResponse:BaseResponse
{
    public int product_id;
    public int purchase_count;
}
