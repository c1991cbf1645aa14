/*
 * Shop pack data: each PackResponse has a type, start and end times and a list of ProductResponse
 * entries with a currency price, m_coin base and bonus amounts and a purchase limit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PackResponse
{
    public int pack_id;
    public int pack_type;
    public float start_time;
    public float end_time;
    public List<ProductResponse> products;
}

[Serializable]
public class ProductResponse
{
    public int product_id;
    public string product_name_key;
    public string currency_type;
    public float currency_price;
    public int m_coin_base;
    public int m_coin_bonus;
    public int purchase_limit;
    public string store_info;
}
