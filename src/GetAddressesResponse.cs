/*
 * One saved address slot, including whether it is the default; GetUserInfoResponse lists these.
 */
using System;

[Serializable]
public class GetAddressesResponse
{
    public int slot_id;
    public string full_name;
    public string phone;
    public string address;
    public string email;
    public bool is_default;
}
