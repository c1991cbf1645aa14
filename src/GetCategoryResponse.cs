/*
 * Envelope of errCode and errMessage whose data is a CategoryListResponse: a total count and a
 * list of CategoryResponse entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetCategoryResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public CategoryListResponse data;
    #endregion
}

[Serializable]
public class CategoryListResponse
{
    public int total;
    public List<CategoryResponse> list;
}
