/*
 * Two serializable shapes for backpack items: a detail record and a lighter list entry that
 * GetBackpackResponse carries.
 */
using System;

[Serializable]
public class BackpackDetailResponse
{
    public long productId;
    public string productNo;
    public string productName;
    public long createTime;
    public long deadline;
    public string sourceType;
    public int state;
    public string productPicture;
    public string productDetailPicture;
    public int productRecyclePrice;
}

[Serializable]
public class BackpackResponse
{
    public string productName;
    public string productPicture;
    public int productRecyclePrice;
    public long productId;
    public long createTime;
    public long deadline;
    /// <summary>
    /// Unlike BackpackDetailResponse.state, which is an int, the list entry reads state as a
    /// string.
    /// </summary>
    public string state;
}
