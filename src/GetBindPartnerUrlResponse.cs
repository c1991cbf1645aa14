/*
 * Response adding partner_link to the fields inherited from BaseResponse.
 */
using System;
using UnityEngine;

[Serializable]
public class GetBindPartnerUrlResponse : BaseResponse
{
    public string partner_link;
}
