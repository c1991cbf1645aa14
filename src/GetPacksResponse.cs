/*
 * Response carrying a list of PackResponse entries on top of BaseResponse.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetPacksResponse : BaseResponse
{
    public List<PackResponse> packs;
}
