/*
 * Envelope of errCode, errMessage and one BackpackDetailResponse as data.
 */
using System;

[Serializable]
public class GetBackpackDetailResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public BackpackDetailResponse data;
    #endregion
}
