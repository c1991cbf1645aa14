/*
 * One backpack entry in a list, with its type, a selection flag, recycle price, product id,
 * timestamps and a status string.
 */
using UnityEngine;

public class BackpackProduct
{
    public EMBackPackType type;
    public bool isCheck;
    public string name;
    public string picture;
    public int recyclePrice;
    public long productId;
    public long createTime;
    public long deadline;
    public string status;
}
