/*
 * Holds shared string constants for room states and check results, plus one integer banner
 * constant.
 */
using UnityEngine;

public class Constants
{
    /// <summary>
    /// Each string constant's value equals its own name.
    /// </summary>
    public const string ROOM_STATE_STANDBY = "STANDBY";
    public const string ROOM_STATE_PLAYING = "PLAYING";
    public const string ROOM_STATE_ABNORMAL = "ABNORMAL";

    public const string INIT = "INIT";
    public const string DEVICECHECKPASS = "DEVICECHECKPASS";
    public const string USERCHECKPASS = "USERCHECKPASS";
    public const string CHECKFAIL = "CHECKFAIL";
    public const int BANNEROPENURL = 1;
}
