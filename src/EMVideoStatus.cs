/// <summary>
/// Connection state of the room's video, as the live-game SDK reports it.
/// </summary>
public enum EMVideoStatus
{
    EMVideoConnected = 1,
}
