/// <summary>
/// Serializable record for one delivery address; isDefault flags the default entry.
/// </summary>
[System.Serializable]
public class Address
{
    public int addressId;

    public string addresseeName;

    public string phone;

    public string address;

    public string email;

    public bool isDefault;
}
