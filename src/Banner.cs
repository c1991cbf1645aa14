/*
 * Holds one banner's URL, tap settings, start and end times, texture and display order.
 */
using UnityEngine;

public class Banner
{
    public string url;

    public int tapType;

    public double startTime;

    public double endTime;

    public string tapContent;

    public Texture2D texture;

    public int order;
}
