/*
 * Keeps a paged list of the logged-in user's game records fetched from the product host.
 * RefreshDatas starts from page 1 and clears the list when the response arrives. LoadMoreDatas
 * advances the shared pageIndex, appends the results, and steps back on failure. Each fetch first
 * goes through TokenManager.CheckToken, and only then runs loadingAction and sends the request.
 */
using System;
using System.Collections.Generic;

public class RecodeManager {
    /// <summary>
    /// True when the last page came back full, so another page may exist.
    /// </summary>
    public static bool hasMoreData;

    public static int pageIndex = 1;
    public static int pageSize = 10;

    private static List<Recode> _recode;

    public static List<Recode> GetRecode() {
        if (_recode == null) {
            _recode = new List<Recode>();
        }
        return _recode;
    }

    public static void RefreshDatas(Action loadingAction, Action<bool, string> completeAction) {
        pageIndex = 1;
        GetRecodeList(loadingAction, completeAction, false);
    }

    /// <summary>
    /// pageIndex moves before the request and is restored if the wrapped callback reports failure,
    /// token failures included.
    /// </summary>
    public static void LoadMoreDatas(Action loadingAction, Action<bool, string> completeAction) {
        pageIndex++;
        GetRecodeList(loadingAction, (success, error) => {
            if (!success) {
                pageIndex--;
            }
            if (completeAction != null) {
                completeAction(success, error);
            }
        }, true);
    }

    //獲取娃娃紀錄列表
    public static void GetRecodeList(Action loadingAction, Action<bool, string> completeAction, bool isLoadMore) {
        // The token check gets no loading callback, so loadingAction runs once, only after the
        // token is confirmed. The query uses the current user's id.
        TokenManager.CheckToken(null, (bool succ, string err) => {
            if (succ) {
                if (loadingAction != null) {
                    loadingAction();
                }

                string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/game/getGrabDollGameByUserId");
                url += string.Format("?userId={0}&pageIndex={1}&pageSize={2}", UserManager.GetUser().userId, pageIndex, pageSize);
                APIManager.GetHttp<GetRecodeResponse>(url, null, (response) => {
                    // A load-more response is appended to the list. A refresh clears the list even
                    // when the response carries an error code.
                    if (isLoadMore) {

                    }
                    else {
                        GetRecode().Clear();
                    }
                    if (response != null) {
                        if (response.errCode != 0) {
                            if (completeAction != null) {
                                completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                            }
                            return;
                        }

                        if (response.data != null && response.data.list != null) {
                            // With pageSize 10, exactly 10 records sets true and 9 sets false.
                            hasMoreData = (response.data.list.Count >= pageSize) ? true : false;
                            if (response.data.list.Count > 0) {
                                foreach (var item in response.data.list) {
                                    Recode bean = new Recode();
                                    bean.id = item.id;
                                    bean.shopName = item.shopName;
                                    bean.startTime = item.startTime;
                                    bean.state = item.state;
                                    bean.status = item.status;
                                    bean.thumbnail = item.thumbnail;
                                    bean.videoPath = item.videoPath;

                                    GetRecode().Add(bean);
                                }
                            }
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
            } else {
                if (completeAction != null) {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }
}
