/*
 * Detail view data for one backpack item: name, number, large picture, times and source.
 */
using UnityEngine;

public class BackpackProductDetail
{
    public string name;
    public string number;
    public string pictureDetail;
    public long createTime;
    public long deadLine;
    public string source;
}
