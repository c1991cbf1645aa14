/*
 * One entry of a RecodeListResponse: id, state, shop name, start time, a status flag, video path
 * and thumbnail.
 */
using System;
using UnityEngine;

[Serializable]
public class RecodeResponse
{
    #region 抛光板參數
    public string id;
    public string state;
    public string shopName;
    public long startTime;
    public bool status;    
    public string videoPath;
    public string thumbnail;
    #endregion
}
