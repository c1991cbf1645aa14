/*
 * Envelope of errCode and errMessage whose data is a ProductListResponse: a total count and a list
 * of HomeProductResponse items.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class GetProductListResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public ProductListResponse data;
    #endregion
}

[Serializable]
public class ProductListResponse
{
    public int total;
    public List<HomeProductResponse> list;
}
