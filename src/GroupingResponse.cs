/*
 * Named group with a numeric id and the list of its categories.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GroupingResponse
{
    #region 抛光板參數
    public string name;
    public long id;
    public List<CategoryResponse> categoryList;
    #endregion
}
