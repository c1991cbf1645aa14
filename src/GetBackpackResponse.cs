/*
 * Envelope whose data is a BackpackListResponse, which pairs a total count with a list of
 * BackpackResponse items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetBackpackResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public BackpackListResponse data;
    #endregion
}
[Serializable]
public class BackpackListResponse
{
    public int total;
    public List<BackpackResponse> list;
}
