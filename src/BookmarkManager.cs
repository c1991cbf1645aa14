/*
 * Keeps bookmarked product numbers and their thumbnails in two static lists that are persisted
 * together as one JSON record in the cache. It also loads the matching product details page by
 * page. Each preference method reloads both lists from the cache first, so the cache rather than
 * memory is the source of truth. Save and remove then edit the lists and write the record back.
 * GetBookmarkProductParams joins the numbers into a comma list, which can be passed as param to
 * RefreshDatas or LoadMoreDatas to fill the product list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class BookmarkManager
{
    /// <summary>
    /// Kept alongside _bookmarkProductThumbnails: save adds to both lists and remove removes from
    /// both, each by value.
    /// </summary>
    private static List<string> _bookmarkProduct;
    private static List<string> _bookmarkProductThumbnails;

    #region perferencces

    public const int BOOKMARK_PRODUCT_LIMIT = 10;
    private const string CACHE_BOOKMARK_PRODUCT = "BookmarkProduct";


    public static List<string> GetBookmarkProduct()
    {
        if (_bookmarkProduct == null)
        {
            _bookmarkProduct = new List<string>();
        }
        return _bookmarkProduct;
    }

    public static List<string> GetBookmarkThumbnails()
    {
        if (_bookmarkProductThumbnails == null)
        {
            _bookmarkProductThumbnails = new List<string>();
        }
        return _bookmarkProductThumbnails;
    }

    /// <summary>
    /// 获取收藏的商品编号 从本地缓存中获取
    /// </summary>
    public static void GetBookmarkProductNoFromCache()
    {
        string json = string.Empty;

        json = CacheHelper.GetString(CACHE_BOOKMARK_PRODUCT);
        // With no cached record, the in-memory lists are kept, or created empty if they do not
        // exist yet. Otherwise both lists are replaced by the ones in the cached JSON.
        if (string.IsNullOrEmpty(json))
        {
            GetBookmarkProduct();
            GetBookmarkThumbnails();
        }
        else
        {
            Debug.Log(String.Format("In !string.IsNullOrEmpty(json)"));
            BookmarkProduct bookmarkProduct = JsonHelper.GetData<BookmarkProduct>(json);
            _bookmarkProduct = bookmarkProduct.bookmarkProductNos;
            _bookmarkProductThumbnails = bookmarkProduct.bookmarkProductThumbnails;
        }

        string fromCacheProduct = string.Empty;
        string fromCacheProductImage = string.Empty;
        foreach (string productNo in _bookmarkProduct)
        {
            fromCacheProduct = fromCacheProduct + productNo + ",";
        }

        foreach (string productImage in _bookmarkProductThumbnails)
        {
            fromCacheProductImage = fromCacheProductImage + productImage + ",";
        }
    }

    public static void SaveBookmarkProductNo(string productNo, string productThumbnail)
    {
        // Reloads from the cache first so the add applies to the stored lists. Duplicates are not
        // checked, so saving the same number twice stores it twice.
        GetBookmarkProductNoFromCache();

        BookmarkProduct bookmarkProduct = new BookmarkProduct();
        GetBookmarkProduct().Add(productNo);
        GetBookmarkThumbnails().Add(productThumbnail);
        bookmarkProduct.bookmarkProductNos = GetBookmarkProduct();
        bookmarkProduct.bookmarkProductThumbnails = GetBookmarkThumbnails();

        // Rewrites the whole record, both lists together, under the single cache key.
        CacheHelper.Save(CACHE_BOOKMARK_PRODUCT, JsonHelper.GetJson(bookmarkProduct));
    }

    public static void RemoveBookmarkProductNo(string productNo, string productThumbnail)
    {
        GetBookmarkProductNoFromCache();

        BookmarkProduct bookmarkProduct = new BookmarkProduct();
        // List.Remove drops only the first match of each value and does nothing when the value is
        // absent.
        GetBookmarkProduct().Remove(productNo);
        GetBookmarkThumbnails().Remove(productThumbnail);
        bookmarkProduct.bookmarkProductNos = GetBookmarkProduct();
        bookmarkProduct.bookmarkProductThumbnails = GetBookmarkThumbnails();

        CacheHelper.Save(CACHE_BOOKMARK_PRODUCT, JsonHelper.GetJson(bookmarkProduct));
    }

    public static bool HasProductNoBookmarked(string productNo)
    {
        // Membership is tested against the cached list, which is reloaded on every call.
        GetBookmarkProductNoFromCache();
        return GetBookmarkProduct().Contains(productNo);
    }

    /// <summary>
    /// 返回收藏商品参数格式
    /// </summary>
    /// <returns></returns>
    public static string GetBookmarkProductParams()
    {
        GetBookmarkProductNoFromCache();

        string param = string.Empty;
        foreach (string number in _bookmarkProduct)
        {
            param = param + number + ",";
        }
        if (!string.IsNullOrEmpty(param))
        {
            // Drops the trailing comma; numbers A and B give "A,B", and no bookmarks give an empty
            // string.
            param = param.Remove(param.Length - 1);
        }
        return param;
    }

    #endregion

    #region network
    public static bool hasMoreData = false;
    public static bool loadCache = false;
    public static int pageIndex = 1;
    public static int pageSize = 10;

    private static List<Product> _product;
    public static float defaultOffsetY = 0.0f;

    public const string STORETYPE = "STORETYPE";
    public static List<Product> GetProduct()
    {
        if (_product == null)
        {
            _product = new List<Product>();
        }
        return _product;
    }

    /// <summary>
    /// Resets to page 1; param is the comma list of product numbers sent as productNos.
    /// </summary>
    public static void RefreshDatas(Action loadingAction, Action<bool,string> completeAction, string param = null)
    {
        pageIndex = 1;
        GetBookmarkProductList(loadingAction, completeAction, false, param);
    }

    public static void LoadMoreDatas(Action loadingAction, Action<bool,string> completeAction, string param = null)
    {
        // Advances the page first and steps it back on failure, so a retry requests the same page.
        pageIndex++;
        GetBookmarkProductList(loadingAction, (success, error) =>
        {
            if (!success)
            {
                pageIndex--;
            }
            if (completeAction != null)
            {
                completeAction(success, error);
            }
        }, true, param);
    }

    public static void GetBookmarkProductList(Action loadingAction, Action<bool,string> completeAction, bool isLoadMore, string param)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }

        string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/product/getUserkeepProductNo");
        // param is inserted as given, without URL encoding, and a null param leaves productNos
        // empty.
        url += string.Format("?pageIndex={0}&pageSize={1}&productNos={2}", pageIndex, pageSize, param);
        APIManager.GetHttp<GetProductListResponse>(url, null,
        (response) =>
        {
            // Unlike the backpack list, a refresh clears the products before the response is
            // checked, so a server error still leaves the list empty.
            if (!isLoadMore)
            {
                GetProduct().Clear();
            }
            if (response != null)
            {
                if (response.errCode != 0)
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }
                else
                {
                    if (response.data != null && response.data.list != null)
                    {
                        // Fewer items than pageSize means no further pages; for example, 4 items
                        // with pageSize 10 sets it to false.
                        hasMoreData = response.data.list.Count >= pageSize ? true : false;

                        if (response.data.list.Count > 0)
                        {
                            foreach (var product in response.data.list)
                            {
                                var _product = new Product();
                                _product.id = product.id;
                                _product.name = product.name;
                                _product.price = product.price;
                                _product.recover = product.recover;
                                _product.createTime = product.createTime;
                                _product.updateTime = product.updateTime;
                                _product.deviceNo = product.deviceNo;
                                _product.deviceId = product.deviceId;
                                _product.status = product.status;
                                _product.thumbnail = product.thumbnail;
                                _product.detailPicture = product.detailPicture;
                                _product.discount = product.discount;
                                _product.productNo = product.productNo;
                                GetProduct().Add(_product);
                            }
                        }
                    }
                }
            }
            // A null response also reports success, leaving the list as cleared or appended above.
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
}
#endregion
