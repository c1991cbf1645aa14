/*
 * Banner list response with a version, a banner domain and the banner entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetBannerValidataResponse
{
    public string version;
    public string banner_domain;
    public List<BannerValidataResponse> banners;
}
