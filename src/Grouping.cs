/*
 * Serializable product grouping used for selection: name, id, checked state, a theme color, a
 * price range that starts at 0 through 9999, and its categories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Grouping
{
    public string name;                     // 商品分類名稱
    public long id;                         // 商品分類ID
    public bool itemIsCheck;                // 商品分類是否選取
    public int colorType = 0;               // 分類選取主題顏色 0:W 1:M 2:C
    public int maxPrice = 9999;             // 商品價格區間_大
    public int minPrice;                    // 商品價格區間_小
    public List<Category> categoryList;     // 商品類別列表
}
