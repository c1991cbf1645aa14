/*
 * Serializable product line within an order, with identifiers, name, thumbnail and large picture,
 * and a cashCoupon flag.
 */
using System;
using UnityEngine;

/// <summary>
/// 訂單商品
/// </summary>
[Serializable]
public class OrderItems
{
    public string id;                       // 辨識碼
    public string productName;              // 商品名稱
    public long productId;                  // 商品id
    public string productNo;                // 商品編號
    public string picture;                  // 商品縮圖
    public string detailPicture;            // 商品大圖
    public bool cashCoupon;                 // 是否為兌換劵 返還柰米
}
