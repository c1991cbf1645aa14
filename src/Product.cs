/*
 * Serializable catalog product tied to a machine, with price, recycle amount, pictures, machine
 * number and id, an ON/OFF status and an optional discount.
 */
using System;
using UnityEngine;

[Serializable]
public class Product
{
    public long id;                         // 娃娃ID
    public int price;                       // 價格
    public int recover;                     // 回收差飾幣
    public string name;                     // 商品名稱
    public long createTime;                 // 商品建立時間
    public long updateTime;                 // 商品更新時間
    public string thumbnail;                // 商品小圖
    public string detailPicture;            // 商品詳細介紹圖檔
    public int sortNo;                      // 商品分類
    public string deviceNo;                 // 機台編號
    public long deviceId;                   // 機台ID
    public string status;                   // 商品狀態 ON：正常 OFF：下架
    public int discount;                    // 商品折扣
    /// <summary>
    /// discount holds the discounted price itself, not a rate: price 300 with discount 250 gives
    /// 250, and a discount of 0 or less gives 300.
    /// </summary>
    public int discountPrice
    {
        get 
        {
            if (discount > 0) return discount;
            return price;
        }
    }
    public string productNo;                 // 商品編號
}
