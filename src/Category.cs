/// <summary>
/// Serializable record for one product category, with its isCheck flag and colorType.
/// </summary>
[System.Serializable]
public class Category
{
    public string name;

    public string id;

    public long groupId;

    public bool isCheck;

    public int colorType;
}
