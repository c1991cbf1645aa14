/*
 * Holds the client's catalogue state: a paged product list, a lazily built placeholder product,
 * and the category groupings used as search filters together with a price range. GetGroupingList
 * downloads the groupings, LoadGroupData appends a price grouping with id 999, and
 * CompareUserSearchHabits carries the earlier selections onto the new list before replacing the
 * shared one. The selections feed GetSearchProductParams, whose query suffix is passed as param to
 * RefreshDatas or LoadMoreDatas. For a logged-in user, selections can be saved to and restored
 * from CacheHelper, and saving or restoring broadcasts CategoryUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductManager {
    /// <summary>
    /// Guards GetGroupingList against overlapping requests. Every completion path of that request
    /// clears it again.
    /// </summary>
    private static bool isGetGroupList = false;

    public const string STORETYPE = "STORETYPE";

    /// <summary>
    /// Cache key under which the serialized groupings are stored.
    /// </summary>
    private const string CACHE_USER_SEARCH_HABIT = "UserSearchHabit";

    public static string defaultDeviceNumber = "1ae8e00c2a6445eda443f8ceee1439e9";

    public static bool hasMoreData;

    public static int pageIndex = 1;
    public static int pageSize = 10;
    /// <summary>
    /// Fallback partner id sent in queries when no user is logged in.
    /// </summary>
    public static string partnerId = string.Empty;
    public static bool loadCache = false;

    public static float defaultOffsetY = 0;

    /// <summary>
    /// Cleared after each product list response that is not a network error.
    /// </summary>
    public static bool needRefreshGroupingList;

    private static string testData =
        "{\"errCode\":0,\"errMessage\":null,\"data\":{\"total\":null,\"list\":[{\"price\":180,\"recover\":1698,\"name\":\"靜電離子球｜USB靜電魔球離子球\",\"createTime\":1544003819233,\"updateTime\":1544003819233,\"productNo\":null,\"id\":519571790654078976,\"recyclePrice\":0,\"picture\":null,\"stock\":0,\"state\":null,\"thumbnail\":\"/upload/save/470a9124-1b22-4144-a640-fa5c22009d03.jpeg\",\"detailPicture\":\"/upload/save/cbf5400d-269f-44f3-a05c-b504db4d3506.jpeg\",\"deviceNo\":\"f674b71b8e6142cf81877a70e9f0858b\",\"status\":\"STANDBY\",\"cashCoupon\":false}]}}";

    /// <summary>
    /// The pair 0 and 9999 means no price filter. GetAllCheckItemData and the reset methods treat
    /// this pair as the default, and the id-999 grouping keeps its own copy of the range in step
    /// with these fields.
    /// </summary>
    public static int minPrice = 0;
    public static int maxPrice = 9999;

    private static List<Product> _product;
    private static Product _defaultBean;

    public static List<Category> _category;
    public static List<Grouping> _grouping;

    public static List<Product> GetProduct() {
        if (_product == null) {
            _product = new List<Product>();
        }
        return _product;
    }

    /// <summary>
    /// Builds a fixed placeholder product on the first call and returns the same instance
    /// afterwards, so any change a caller makes to it persists.
    /// </summary>
    public static Product GetDefaultBean() {
        if (_defaultBean == null) {
            _defaultBean = new Product();
            _defaultBean.deviceNo = defaultDeviceNumber;
            _defaultBean.name = "金屬拼圖｜3D立體摩天輪金屬拼圖";
            _defaultBean.price = 120;
            _defaultBean.recover = 1020;
            _defaultBean.thumbnail = "/upload/save/4a31383c-e167-4a64-9504-d763268e62fd.jpeg";
            _defaultBean.detailPicture = "/upload/save/93855869-5ada-4316-8cb6-8976ddfb0bec.jpeg";
            _defaultBean.status = "STANDBY";
            _defaultBean.productNo = "PZ123";
        }
        return _defaultBean;
    }

    /// <summary>
    /// Returns null when the list is empty. Otherwise Unity's integer Random.Range excludes the
    /// upper bound, so the index runs from 0 to Count - 1.
    /// </summary>
    public static Product GetRandomBean() {
        Product bean = null;
        if (GetProduct().Count > 0) {
            int randomId = UnityEngine.Random.Range(0, GetProduct().Count);
            bean = GetProduct()[randomId];
        }
        return bean;
    }

    public static List<Category> GetCategory() {
        if (_category == null) {
            _category = new List<Category>();
        }
        return _category;
    }

    public static List<Grouping> GetGrouping() {
        if (_grouping == null) {
            _grouping = new List<Grouping>();
        }
        return _grouping;
    }

    //房間商品
    public static void GetRoomProduct(Action loadingAction, Action<bool, string> completeAction) {
        // Fetches the product for the current room and writes price, recover and discount onto
        // RoomManager's room bean. The partner id is the logged-in user's, or the static fallback
        // for guests.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/product/");
        url += string.Format("{0}?partnerId={1}", RoomManager.GetRoom().roomId, UserManager.hasLogin ? UserManager.GetUser().partnerId : partnerId);
        APIManager.GetHttp<GetProductResponse>(url, null, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }

                if (response.data != null) {
                    RoomManager.GetRoom().bean.price = response.data.price;
                    RoomManager.GetRoom().bean.recover = response.data.recover;
                    RoomManager.GetRoom().bean.discount = response.data.discount;
                }
            }
            if (completeAction != null) {
                completeAction(true, string.Empty);
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    //刷新商品數據
    public static void RefreshDatas(Action loadingAction, Action<bool, string> completeAction, string param = null) {
        // Resets to page 1; the cached product list is cleared when the response arrives.
        pageIndex = 1;
        GetProductList(loadingAction, completeAction, false, param);
    }

    //加載更多數據
    public static void LoadMoreDatas(Action loadingAction, Action<bool, string> completeAction, string param = null) {
        // Uses the same page stepping as the mail list: advance before the request, and step back
        // if the wrapped callback reports failure.
        pageIndex++;
        GetProductList(loadingAction, (success, error) => {
            if (!success) {
                pageIndex--;
            }
            if (completeAction != null) {
                completeAction(success, error);
            }
        }, true, param);
    }

    //獲取商品列表
    public static void GetProductList(Action loadingAction, Action<bool, string> completeAction, bool isLoadMore, string param) {
        // param is appended to the query as is, so it must start with "&", as the output of
        // GetSearchProductParams does. A null param formats as nothing.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/product/search");
        // For pageIndex 2, pageSize 10 and param "&priceMin=0", the query is
        // "?pageIndex=2&pageSize=10&priceMin=0".
        url += string.Format("?pageIndex={0}&pageSize={1}{2}", pageIndex, pageSize, param);
        APIManager.GetHttp<GetProductListResponse>(url, null, (response) => {
            if (isLoadMore) {

            }
            else {
                GetProduct().Clear();
            }
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }

                if (response.data != null && response.data.list != null) {
                    // A full page means more may exist. With pageSize 10, exactly 10 items sets
                    // true, so the next load can come back empty and then sets false.
                    hasMoreData = (response.data.list.Count >= pageSize) ? true : false;
                    if (response.data.list.Count > 0) {
                        foreach (HomeProductResponse item in response.data.list) {
                            Product bean = new Product();
                            bean.id = item.id;
                            bean.name = item.name;
                            bean.price = item.price;
                            bean.recover = item.recover;
                            bean.createTime = item.createTime;
                            bean.updateTime = item.updateTime;
                            bean.deviceNo = item.deviceNo;
                            bean.deviceId = item.deviceId;
                            bean.status = item.status;
                            bean.thumbnail = item.thumbnail;
                            bean.detailPicture = item.detailPicture;
                            bean.discount = item.discount;
                            bean.productNo = item.productNo;
                            GetProduct().Add(bean);
                        }
                    }
                }
            }
            if (completeAction != null) {
                completeAction(true, string.Empty);
            }
            needRefreshGroupingList = false;
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    /// <summary>
    /// While an earlier request is still running, returns at once without calling either callback.
    /// </summary>
    public static void GetGroupingList(Action loadingAction, Action<bool, string> completeAction) {
        if (isGetGroupList) {
            return;
        }
        isGetGroupList = true;
        if (loadingAction != null) {
            loadingAction();
        }
        string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/categoryGroup/page");
        url += string.Format("?partnerId={0}", UserManager.hasLogin ? UserManager.GetUser().partnerId : partnerId);
        APIManager.GetHttp<GetGroupingResponse>(url, null, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    isGetGroupList = false;
                    return;
                }
                if (response.data != null) {
                    List<Grouping> groupingsList = new List<Grouping>();
                    if (response.data.list != null && response.data.list.Count > 0) {
                        foreach (GroupingResponse groupResponse in response.data.list) {
                            Grouping grouping = new Grouping();
                            grouping.name = groupResponse.name;
                            grouping.itemIsCheck = false;
                            grouping.id = groupResponse.id;
                            // Colors cycle through three values by position; for example, index 4
                            // gives 1. Every category in the grouping gets the same color.
                            grouping.colorType = response.data.list.IndexOf(groupResponse) % 3;
                            grouping.categoryList = new List<Category>();
                            // Categories start unchecked here; earlier selections are restored
                            // afterwards by CompareUserSearchHabits.
                            foreach (CategoryResponse item in groupResponse.categoryList) {
                                Category category = new Category();
                                category.id = item.id;
                                category.name = item.name;
                                category.groupId = groupResponse.id;
                                category.isCheck = false;
                                category.colorType = grouping.colorType;
                                grouping.categoryList.Add(category);
                            }
                            groupingsList.Add(grouping);
                        }

                        // Reached only when the response lists at least one grouping. An empty
                        // list leaves the current groupings untouched, yet success is still
                        // reported.
                        LoadGroupData(groupingsList);

                    }
                }

            }

            if (completeAction != null) {
                completeAction(true, string.Empty);
            }

            isGetGroupList = false;
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
            isGetGroupList = false;
        });
    }

    // 首次開啟
    public static bool CheckFirstOpenApp() {
        // True only when the FirstIn flag is not yet saved. Saving it here makes every later call
        // return false.
        bool firstOpen = CacheHelper.GetBool("FirstIn") ? false : true;
        if (firstOpen) {
            CacheHelper.Save("FirstIn", true);
        }
        return firstOpen;
    }

    /// <summary>
    /// Collects the checked categories of checked groupings for display. For the price grouping,
    /// any range other than 0 to 9999 adds a synthetic checked category named like "100 - 500" and
    /// copies the range into the static minPrice and maxPrice.
    /// </summary>
    public static List<Category> GetAllCheckItemData() {
        List<Category> checkItemList = new List<Category>();
        foreach (Grouping item in GetGrouping()) {
            if (item.itemIsCheck) {
                foreach (Category category in item.categoryList) {
                    if (category.isCheck) {
                        checkItemList.Add(category);
                    }
                }
            }
            if (item.id == 999) {
                if (item.minPrice != 0 || item.maxPrice != 9999) {
                    Category category = new Category();
                    category.name = item.minPrice + " - " + item.maxPrice;
                    category.colorType = item.colorType;
                    category.isCheck = true;
                    checkItemList.Add(category);
                    minPrice = item.minPrice;
                    maxPrice = item.maxPrice;
                }
            }
        }
        return checkItemList;
    }

    /// <summary>
    /// Builds the query suffix for product searches from the current selections. For example, with
    /// minPrice 0, maxPrice 9999, partner P, one checked grouping holding categories 3 and 5 and
    /// another holding 7, the result is
    /// "&amp;priceMin=0&amp;priceMax=9999&amp;partnerId=P&amp;group=3,5&amp;group=7".
    /// </summary>
    public static string GetSearchProductParams() {
        List<ArrayList> param = new List<ArrayList>();
        foreach (Grouping item in GetGrouping()) {
            // A checked grouping with no checked category still adds an empty list, which produces
            // "&group=" with no ids.
            if (item.itemIsCheck) {
                ArrayList subparam = new ArrayList();
                foreach (Category category in item.categoryList) {
                    if (category.isCheck) {
                        subparam.Add(category.id);
                    }
                }
                param.Add(subparam);
            }
        }

        string result = string.Empty;
        result += string.Format("&priceMin={0}&priceMax={1}&partnerId={2}", minPrice, maxPrice, UserManager.hasLogin ? UserManager.GetUser().partnerId : partnerId);
        foreach (var item in param) {
            result += string.Format("&group=");
            for (int i = 0; i < item.Count; i++) {
                if (i == item.Count - 1) {
                    result += string.Format(item[i].ToString());
                }
                else {
                    result += string.Format(item[i] + ",");
                }
            }
        }
        // With one checked grouping holding categories 3 and 5, the suffix ends
        // "&group=3,5&group=-1".
        if (param.Count == 1) {//專用空傳分組參數
            result += string.Format("&group=-1");
        }
        return result;
    }

    /// <summary>
    /// Does nothing for guests. For a logged-in user it stores the whole grouping list as JSON,
    /// selections and price range included, and then notifies listeners.
    /// </summary>
    public static void SavaUserSearchHabitData() {
        if (!UserManager.hasLogin) {
            return;
        }
        var cache = new GroupingSearchCache();
        cache.groupings = GetGrouping();
        CacheHelper.Save(CACHE_USER_SEARCH_HABIT, JsonHelper.GetJson(cache));
        SimpleBroadcastEvent.CategoryUpdated();
    }

    /// <summary>
    /// A missing or empty cache entry leaves the groupings as they are. A non-empty entry replaces
    /// them and restores minPrice and maxPrice from the grouping with id 999. Listeners are
    /// notified unless broadcast is false.
    /// </summary>
    public static void GetUserSearchHabitData(bool broadcast = true) {
        var cache = CacheHelper.GetString(CACHE_USER_SEARCH_HABIT);
        if (!string.IsNullOrEmpty(cache)) {
            var data = JsonHelper.GetData<GroupingSearchCache>(cache);
            // The list is cleared before the parse result is checked, so cached text that parses
            // to null leaves no groupings.
            GetGrouping().Clear();
            if (data != null) {
                foreach (var item in data.groupings) {
                    GetGrouping().Add(item);
                    if (item.id == 999) {
                        minPrice = item.minPrice;
                        maxPrice = item.maxPrice;
                    }
                }
            }
        }
        if (broadcast) {
            SimpleBroadcastEvent.CategoryUpdated();
        }
    }

    /// <summary>
    /// Appends the price grouping, which has no categories and takes the next color in the cycle
    /// (for example, 5 server groupings give color 2), then merges the old selections. The list
    /// passed in becomes the shared grouping list.
    /// </summary>
    public static void LoadGroupData(List<Grouping> groupings) {
        Grouping priceGrouping = new Grouping();
        priceGrouping.name = "價格";
        priceGrouping.id = 999;
        priceGrouping.itemIsCheck = false;
        priceGrouping.colorType = groupings.Count % 3;
        priceGrouping.categoryList = new List<Category>();

        groupings.Add(priceGrouping);

        CompareUserSearchHabits(groupings);
    }

    /// <summary>
    /// Resets the price range and selects only the category whose id equals the current partner id.
    /// Its grouping is checked and every other category is unchecked.
    /// </summary>
    public static void SelectPartnerAndCleanHabits() {
        string partnerId = UserManager.hasLogin ? UserManager.GetUser().partnerId : ProductManager.partnerId;
        Grouping groupItem = null;
        foreach (Grouping grouping in GetGrouping()) {
            if (grouping.id == 999) {
                grouping.minPrice = 0;
                grouping.maxPrice = 9999;
                ProductManager.minPrice = 0;
                ProductManager.maxPrice = 9999;
            }
            foreach (Category category in grouping.categoryList) {
                // Category ids are compared with the partner id string. Once a grouping has
                // matched, groupItem keeps that grouping's later non-matching categories from
                // unchecking it.
                if (category.id == partnerId) {
                    groupItem = grouping;
                    grouping.itemIsCheck = true;
                    category.isCheck = true;
                }
                else {
                    // Groupings with an empty category list, such as the price grouping, skip this
                    // loop and keep their itemIsCheck value.
                    if (grouping != groupItem) {
                        grouping.itemIsCheck = false;
                    }
                    category.isCheck = false;
                }
            }
        }
        if (UserManager.hasLogin)  {
            SavaUserSearchHabitData();
        }
    }

    /// <summary>
    /// For every previously checked grouping, finds the new grouping with the same id and re-checks
    /// each category whose id was checked before. A new grouping is marked checked only if at least
    /// one of its categories matched. The price range is copied from the old id-999 grouping into
    /// the new one and into the statics. The shared list is then emptied and refilled in place
    /// rather than replaced, so existing references to it stay valid.
    /// </summary>
    private static void CompareUserSearchHabits(List<Grouping> groupings) {
        foreach (Grouping oldGrouping in GetGrouping()) {
            if (oldGrouping.itemIsCheck) {
                foreach (Grouping newGrouping in groupings) {
                    if (oldGrouping.id == newGrouping.id) {
                        foreach (Category oldCategory in oldGrouping.categoryList) {
                            if (oldCategory.isCheck) {
                                foreach (Category newCategory in newGrouping.categoryList) {
                                    if (oldCategory.id == newCategory.id) {
                                        newCategory.isCheck = oldCategory.isCheck;
                                        newGrouping.itemIsCheck = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (oldGrouping.id == 999) {
                foreach (Grouping newGrouping in groupings) {
                    if (newGrouping.id == 999) {
                        newGrouping.minPrice = oldGrouping.minPrice;
                        newGrouping.maxPrice = oldGrouping.maxPrice;
                        ProductManager.minPrice = oldGrouping.minPrice;
                        ProductManager.maxPrice = oldGrouping.maxPrice;
                    }
                }
            }
        }

        GetGrouping().Clear();
        foreach (var item in groupings) {
            GetGrouping().Add(item);
        }
    }

    /// <summary>
    /// Unchecks every category and grouping and restores the default 0 to 9999 range. It neither
    /// saves to the cache nor broadcasts.
    /// </summary>
    public static void ResetGroupingList() {
        foreach (Grouping grouping in GetGrouping()) {
            if (grouping.id == 999) { 
                grouping.minPrice = 0;
                grouping.maxPrice = 9999;
                ProductManager.minPrice = 0;
                ProductManager.maxPrice = 9999;
            }
            foreach (Category category in grouping.categoryList) {
                category.isCheck = false;
            }
            grouping.itemIsCheck = false;
        }
    }
}
