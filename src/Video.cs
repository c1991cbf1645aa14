/// <summary>
/// Plain holder for a device number, a readiness flag and a video status.
/// </summary>
public class Video
{
    public string deviceNumber;
    public bool isReady;
    public EMVideoStatus status;
    public Video()
    {

    }
}
