/*
 * Keeps a static list of banners fetched from the validate endpoint and downloads their textures
 * one at a time. GetBannerValidate replaces the list and the image base path from the response.
 * GetValidBanner then filters that list by the current timestamp and sorts it by order.
 * GetBannerListData walks the full list through CahcaBannerList and stores each texture on its
 * banner. One stored completeAction and a loading flag are shared across calls, so calling
 * GetBannerListData during a download only replaces the callback and starts no second pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// banner 管理器
/// </summary>
public class BannerManager
{
    /// <summary>
    /// Base path combined with each banner's url to form its download address; every validate
    /// response overwrites it.
    /// </summary>
    private static string _bannerPath = String.Empty;
    public static string bannerPath
    {
        get
        {
            return _bannerPath;
        }
    }
    private static string testBannerData = "{\"version\": 79, \"banner_domain\": \"https://worker-stg.membersvc.example/banner/\", \"banners\": [{\"start_time\": 1543912740000, \"end_time\": 1548923760000, \"tap_event_type\": 1, \"tap_content\": \"www.baidu.com\", \"img_path\": \"banner_03_1543913763000.jpeg\"}, {\"start_time\": 1543912680000, \"end_time\": 1548923880000, \"tap_event_type\": 0, \"tap_content\": \"\", \"img_path\": \"banner_01_1545211876000.jpeg\"}, {\"start_time\": 1545183480000, \"end_time\": 1548898680000, \"tap_event_type\": 0, \"tap_content\": \"\", \"img_path\": \"banner_02_1543913750000.jpeg\"}, {\"start_time\": 1545211740000, \"end_time\": 1548926940000, \"tap_event_type\": 0, \"tap_content\": \"\", \"img_path\": \"banner_04_1545211306000.jpeg\"},{\"start_time\": 1545183480000, \"end_time\": 1548898680000, \"tap_event_type\": 0, \"tap_content\": \"\", \"img_path\": \"banner_02_1543913750000.jpeg\"}]}";

    /// <summary>
    /// Holds only the latest callback given to GetBannerListData, which is called when the download
    /// chain ends.
    /// </summary>
    private static Action<bool> completeAction;
    private static List<Banner> _banner;
    public static List<Banner> GetBanner()
    {
        if (_banner == null)
        {
            _banner = new List<Banner>();
        }
        return _banner;
    }

    /// <summary>
    /// 获取当前有效banner列表
    /// </summary>
    /// <returns></returns>
    public static List<Banner> GetValidBanner()
    {
        List<Banner> banners = new List<Banner>();
        double currentTime = DateTimeHelper.TimeStamp();
        foreach (var banner in GetBanner())
        {
            // A banner is kept when the current timestamp lies within startTime and endTime, with
            // both ends inclusive.
            if (currentTime >= banner.startTime && currentTime <= banner.endTime)
            {
                banners.Add(banner);
            }
        }
        // Sorts a new list ascending by order, so the stored list keeps its response order.
        banners.Sort((bannerOne, bannerTwo) => { return bannerOne.order.CompareTo(bannerTwo.order); });
        return banners;
    }

    public static void GetBannerValidate(Action loadingAction, Action<bool, string> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }

        APIManager.GetHttp<GetBannerValidataResponse>(URLManager.GetBannerValidateUrl(), null,
        (response) =>
        {
            if (response != null)
            {
                _bannerPath = response.banner_domain;
                // The list is replaced wholesale, so textures downloaded for earlier banners are
                // dropped.
                GetBanner().Clear();
                foreach (BannerValidataResponse banner in response.banners)
                {
                    Banner _banner = new Banner();
                    _banner.endTime = banner.end_time;
                    _banner.startTime = banner.start_time;
                    _banner.tapType = banner.tap_event_type;
                    _banner.tapContent = banner.tap_content;
                    _banner.url = banner.img_path;
                    _banner.order = banner.order;
                    GetBanner().Add(_banner);
                }
            }
            if (completeAction != null)
            {
                completeAction(true, string.Empty);
            }
        },
        (error) =>
        {
            if (completeAction != null)
            {
                completeAction(false, Localizable.GetErrorString(error));
            }
        }, null);
    }

    #region network

    private static bool loading;

    public static void GetBannerListData(Action<bool> action)
    {
        completeAction = action;
        if (loading)
        {
            return;
        }

        CahcaBannerList(0);
    }

    /// <summary>
    /// Downloads the texture at index and, on success, recurses with the next index, so images load
    /// strictly in order. For example, 3 banners load 0, 1, 2, and completeAction(true) fires after
    /// index 2. The first failure stops the chain and reports false, and an empty list reports
    /// false at once.
    /// </summary>
    public static void CahcaBannerList(int index)
    {
        loading = true;
        if (GetBanner().Count > 0)
        {
            AsyncImageDownLoadHelper.GetInstance().GetAsyncTexture(ConvertHelper.CombineImageUrl(GetBanner()[index].url, _bannerPath), () =>
            {

            }, (success, response) =>
            {
                if (success)
                {
                    GetBanner()[index].texture = response;
                    if (index >= GetBanner().Count - 1)
                    {
                        if (completeAction != null)
                        {
                            completeAction(success);
                        }
                        loading = false;
                    }
                    else
                    {
                        CahcaBannerList(++index);
                    }
                }
                else
                {
                    if (completeAction != null)
                    {
                        completeAction(success);
                    }
                    loading = false;
                }
            });
        }
        else
        {
            if (completeAction != null)
            {
                completeAction(false);
            }
            loading = false;
        }
    }

    #endregion
}
