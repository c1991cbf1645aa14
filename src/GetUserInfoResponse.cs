/*
 * User profile response: binding state, m_coin balance, paid flag, bound partner, latest slot id
 * and saved addresses.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetUserInfoResponse : BaseResponse
{
    public bool is_xpt_binded;
    public long m_coin;
    public bool is_paid_user;
    public int latest_slot_id;
    public string binded_partner_id;
    public List<GetAddressesResponse> addresses;
}
