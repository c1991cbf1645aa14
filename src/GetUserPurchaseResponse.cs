/*
 * Response listing per-product purchase counts as PurchaseResponse entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetUserPurchaseResponse : BaseResponse
{
    public List<PurchaseResponse> purchase_counts;
}
