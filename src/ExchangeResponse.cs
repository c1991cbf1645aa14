/*
 * Response envelope with errCode, errMessage and a plain string data payload.
 */
using System;
using UnityEngine;

[Serializable]
public class ExchangeResponse
{
    #region 抛光板參數
    public int errCode;
    public string errMessage;
    public string data;
    #endregion
}
