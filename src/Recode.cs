/*
 * Serializable play record for a machine. Its create and update times are strings while its start
 * time is a long, and it carries both a string state and a bool status, plus a video path and a
 * thumbnail.
 */
using System;
using UnityEngine;

[Serializable]
public class Recode
{
    public string id;                       // 辨識碼
    public string state;                    // 遊戲狀態
    public string createTime;               // 建立時間
    public string updateTime;               // 更新時間
    public string shopName;                 // 機台編號
    public long startTime;                  // 開始遊戲時間
    public bool status;                     // 遊戲狀態
    public string videoPath;                // 娃娃機影片網址
    public string thumbnail;                // 娃娃機縮圖
}
