/*
 * Envelope of errCode and errMessage whose data is a GroupingListResponse, pairing a total count
 * with a list of GroupingResponse entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class GetGroupingResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public GroupingListResponse data;
    #endregion
}

[Serializable]
public class GroupingListResponse
{
    public int total;
    public List<GroupingResponse> list;
}
