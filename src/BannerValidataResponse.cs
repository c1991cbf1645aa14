/*
 * One banner entry with start and end times, tap event type and content, image path and order.
 */
using System;

[Serializable]
public class BannerValidataResponse
{
    public double start_time;
    public double end_time;
    public int tap_event_type;
    public string tap_content;
    public string img_path;
    public int order;
}
