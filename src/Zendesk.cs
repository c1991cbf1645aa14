/// <summary>
/// Plain holder with a single registered string and an empty constructor.
/// </summary>
public class Zendesk
{
    public string registered;
    public Zendesk()
    {

    }
}
