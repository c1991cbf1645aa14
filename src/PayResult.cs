/*
 * Serializable wallet payment result: a status flag, an error code and a system message.
 */
using UnityEngine;
using System;
/// <summary>
/// 錢包付款結果
/// </summary>
[Serializable]
public class PayResult
{
    public int status;          //繳費狀態:1= 成功，0= 失敗
    public int error_code;      //狀態碼 00000：成功 回覆錯誤資訊及狀態碼：參考錯誤狀態碼資料表
    public string message;      //系統訊息（罐乙狀態） 
}
