/*
 * Keeps a client-side cache of the user's mailbox and calls the member host to list, read, delete
 * and claim mail. Each request method follows one pattern: invoke loadingAction, build a URL with
 * RequestUrls, send it through APIManager, then call completeAction with true and an empty string,
 * or with false and a localized error text. Only the list and detail calls change the cached list.
 * RefreshData resets paging and replaces the cache, while LoadMoreData advances pageIndex and
 * appends. The paging state is static and shared, so overlapping list requests read the same
 * pageIndex.
 */
using System;
using System.Collections.Generic;

public class MailManager {

    /// <summary>
    /// Set from each successful list response; true when the server reports more pages than the one
    /// just returned.
    /// </summary>
    public static bool hasMoreData;

    /// <summary>
    /// One-based page counter sent as page-id. RefreshData sets it to 1, and LoadMoreData moves it
    /// forward and rolls it back on failure.
    /// </summary>
    public static int pageIndex = 1;
    public static int pageSize = 10;

    /// <summary>
    /// Created lazily by GetMails, so callers get a list rather than null, and all of them share
    /// the one instance.
    /// </summary>
    private static List<Mail> _mails;

    public static List<Mail> GetMails() {
        if (_mails == null) {
            _mails = new List<Mail>();
        }
        return _mails;
    }

    /// <summary>
    /// Starts again from page 1. Because isLoadMore is false, the cache is cleared when the
    /// response arrives.
    /// </summary>
    public static void RefreshData(Action loadingAction, Action<bool, string> completeAction) {
        pageIndex = 1;
        GetMailList(loadingAction, completeAction, false);
    }

    /// <summary>
    /// The page is advanced before the request so the URL asks for the next page. The wrapped
    /// callback undoes the step on failure, so a retry asks for the same page again; for example, a
    /// failed load from page 2 leaves pageIndex at 2.
    /// </summary>
    public static void LoadMoreData(Action loadingAction, Action<bool, string> completeAction) {
        pageIndex++;
        GetMailList(loadingAction, (success, error) => {
            if (!success) {
                pageIndex--;
            }
            if (completeAction != null) {
                completeAction(success, error);
            }
        }, true);
    }

    //郵件列表信息
    public static void GetMailList(Action loadingAction, Action<bool, string> completeAction, bool isLoadMore) {
        // completeAction runs only inside the HTTP callbacks. On a refresh the cache is cleared as
        // soon as any response arrives, before the error code is checked, so a refresh answered
        // with a server error leaves the list empty.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getMailList");
        // For example, pageIndex 3 and pageSize 10 give "?page-id=3&page-size=10".
        url += string.Format("?page-id={0}&page-size={1}", pageIndex, pageSize);
        APIManager.GetHttp<GetMailListResponse>(url, null, (response) => {
            if (!isLoadMore) {
                GetMails().Clear();
            }
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }
                // For example, total_page 3 with page_id 2 gives true, and page_id 3 gives false.
                hasMoreData = (response.total_page > response.page_id);
                // Each server item becomes a new Mail holding only the summary fields; message and
                // attachContent are left for GetMailDetail to fill.
                if (response.mail_data != null && response.mail_data.Count > 0) {
                    foreach (MailResponse item in response.mail_data) {
                        Mail mailBean = new Mail();
                        mailBean.mailId = item.mail_id;
                        mailBean.title = item.title;
                        mailBean.hasRead = item.has_read;
                        mailBean.expiryTime = item.expiry_time;
                        mailBean.attachmentType = GetAttachmentType(item.attach_type);
                        mailBean.attachClaimed = item.attach_claimed;
                        GetMails().Add(mailBean);
                    }
                }
            }
            // A null response also reaches this point and is reported as success with nothing
            // added.
            if (completeAction != null) {
                completeAction(true, string.Empty);
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    //郵件
    public static void GetMailDetail(int mailId, Action loadingAction, Action<bool, string> completeAction) {
        // Fetches one mail's full content and copies it onto the cached Mail with the same id,
        // including message and attachContent, which the list call does not set. If no cached mail
        // matches, nothing is stored but success is still reported.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getMailContent");
        url += string.Format("?mail-id={0}", mailId);
        APIManager.GetHttp<MailDetailResponse>(url, null, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }
                // Matching uses the id passed in; the cached item's id is then overwritten with
                // the id the server returned.
                foreach (Mail item in GetMails()) {
                    if (item.mailId == mailId) {
                        item.mailId = response.mail_id;
                        item.title = response.title;
                        item.hasRead = response.has_read;
                        item.expiryTime = response.expiry_time;
                        item.attachmentType = GetAttachmentType(response.attach_type);
                        item.attachClaimed = response.attach_claimed;
                        item.attachContent = response.attach_content;
                        item.message = response.message;
                    }
                }
                if (completeAction != null) {
                    completeAction(true, string.Empty);
                }
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    //刪除郵件
    public static void DeleteMail(int mailId, Action loadingAction, Action<bool, string> completeAction) {
        // Posts the id as a small JSON body. The cached list is not touched, so callers reload it
        // to see the deletion.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetApiUrl(HostManager.memberHost, "deleteMail");
        string body = "{";
        // For mailId 42 the body becomes {"mail-id":42}.
        body += string.Format("\"mail-id\":{0}", mailId);
        body += "}";
        APIManager.PostHttp<BaseResponse>(url, null, body, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }

                if (completeAction != null) {
                    completeAction(true, string.Empty);
                }
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    //刪除所有已讀郵件
    public static void DeleteAllMail(Action loadingAction, Action<bool, string> completeAction) {
        // Posts with no body, and the server decides which mails are removed. The local cache
        // stays as it was until the next refresh.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetApiUrl(HostManager.memberHost, "deleteAllMail");
        APIManager.PostHttp<BaseResponse>(url, null, null, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }

                if (completeAction != null) {
                    completeAction(true, string.Empty);
                }
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    //收取郵件附件
    public static void ClaimAttachment(int mailId, Action loadingAction, Action<bool, string> completeAction) {
        // Sends the same JSON shape as DeleteMail to the claim endpoint. attachClaimed on the
        // cached Mail is not updated here.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = RequestUrls.GetApiUrl(HostManager.memberHost, "claimMailAttachment");
        string body = "{";
        body += string.Format("\"mail-id\":{0}", mailId);
        body += "}";
        APIManager.PostHttp<BaseResponse>(url, null, body, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                    }
                    return;
                }

                if (completeAction != null) {
                    completeAction(true, string.Empty);
                }
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    /// <summary>
    /// Maps the server's numeric attachment type: 1 becomes EMATTACHMENT_MCOIN, and any other
    /// value, including 0, becomes EMATTACHMENT_NONE.
    /// </summary>
    private static EMMailAttachmentType GetAttachmentType(int type) {
        switch (type) {
        case 1:
            return EMMailAttachmentType.EMATTACHMENT_MCOIN;
        default:
            return EMMailAttachmentType.EMATTACHMENT_NONE;
        }
    }

    /// <summary>
    /// Returns true as soon as one cached mail is marked read. An empty cache, or one holding only
    /// unread mail, gives false.
    /// </summary>
    public static bool CanDeleteAll() {
        foreach (Mail item in GetMails()) {
            if (item.hasRead) {
                return true;
            }
        }
        return false;
    }
}
