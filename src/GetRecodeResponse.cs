/*
 * Envelope of errCode and errMessage whose data is a RecodeListResponse: a total count and a list
 * of RecodeResponse entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class GetRecodeResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public RecodeListResponse data;
    #endregion
}

[Serializable]
public class RecodeListResponse
{
    public int total;
    public List<RecodeResponse> list;
}
