/*
 * Serializable category entry with a name and an id, both read as strings.
 */
using System;

[Serializable]
public class CategoryResponse
{
    #region 抛光板參數
    public string name;
    public string id;
    #endregion
}
