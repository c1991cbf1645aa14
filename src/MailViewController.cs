/*
 * Runs a mail screen with two panels that slide sideways: a paged, virtualized mail list and a
 * detail view for one mail, plus bottom-bar buttons that switch scenes. Mail data is held by
 * MailManager. Every list request ends in UpdateMailListContent, which builds the LoopListView2 on
 * first use and afterwards finishes either a refresh or a load-more, depending on the page index.
 * List item 0 is always a pull-to-refresh tip and mails start at item 1. A load-more tip row is
 * added after the mails only while more pages exist. One mLoadingTipStatus field drives both tips
 * through the drag callbacks hooked in Start, so while one request is loading the drag handlers
 * for the other do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SuperScrollView;

public class MailViewController : BaseViewController
{
    public RectTransform mailListContent;
    public RectTransform mailDetailContent;
    public CanvasGroup mailListCanvasGroup;
    public CanvasGroup mailDetailCanvasGroup;
    public GameObject mailItemGO;
    public Text textNoMail;
    public LoopListView2 loopListView;
    /// <summary>
    /// Enabled only when MailManager.CanDeleteAll() allows it; this is re-read each time the list
    /// content updates.
    /// </summary>
    public Button buttonDeleteAll;

    public Text textTitle;
    public Text textMessage;
    public Text textAttachmentAmount;
    public Text textRemainDays;
    public Image imageClaimed;
    public Image imageAttachmentType;
    public Button buttonClaim;
    public Button buttonDelete;

    /// <summary>
    /// Shared by the top refresh tip and the bottom load-more tip. Drags arm it as None -&gt;
    /// WaitRelease, release moves it to WaitLoad, and the finish handlers move it to None, or to
    /// Loaded after a refresh.
    /// </summary>
    private LoadingTipStatus mLoadingTipStatus = LoadingTipStatus.None;
    /// <summary>
    /// Used both as the height of a visible tip row and as the drag distance, in pixels, that arms
    /// a refresh or a load-more.
    /// </summary>
    float mLoadingTipItemHeight = 100;
    /// <summary>
    /// Counted down in Update only while the status is Loaded. It starts at 0 and this class never
    /// assigns it, so the Loaded tip clears on the first frame after a refresh finishes.
    /// </summary>
    float mDataLoadedTipShowLeftTime = 0;
    /// <summary>
    /// Becomes true once InitListView has run. Before that, RefreshData must not resize the list,
    /// and list updates go through initialization instead of the finish handlers.
    /// </summary>
    bool isInit;
    /// <summary>
    /// The mail shown in the detail panel. It is set only after a successful detail fetch and set
    /// back to null when leaving the detail view.
    /// </summary>
    Mail _mailDetail;
    MailPageStatus _currentStatus;

    enum MailPageStatus
    {
        MAIL_LIST,
        MAIL_CONTENT,
    }

    /// <summary>
    /// The setter starts the slide animation only on a real change, so assigning the current value
    /// again does nothing.
    /// </summary>
    MailPageStatus currentStatus
    {
        get { return _currentStatus; }
        set
        {
            if (_currentStatus != value)
            {
                _currentStatus = value;
                UpdateContent();
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        // A zero duration moves the detail panel at once, one panel-width to the right, so the
        // screen opens on the list.
        mailDetailContent.DOLocalMoveX(mailDetailContent.rect.width, 0, false);
        loopListView.mOnDragingLoadMoreAction = OnDragingLoadMore;
        loopListView.mOnEndDragLoadMoreAction = OnEndDragLoadMore;
        loopListView.mOnDragingRefreshAction = OnDragingRefresh;
        loopListView.mOnEndDragRefreshAction = OnEndDragRefresh;
        // On this first load isInit is still false, so the list is not shrunk, and a successful
        // load builds the list view.
        RefreshData();
    }

    void Update()
    {
        // Once the result tip's time runs out, the status goes back to None, the refresh row is
        // collapsed, and the row is moved back above the top.
        if (mLoadingTipStatus == LoadingTipStatus.Loaded)
        {
            mDataLoadedTipShowLeftTime -= Time.deltaTime;
            if (mDataLoadedTipShowLeftTime <= 0)
            {
                mLoadingTipStatus = LoadingTipStatus.None;
                var item = loopListView.GetShownItemByItemIndex(0);
                if (item == null)
                {
                    return;
                }
                UpdateRefreshTip(item);
                // The row is set back to one tip-height above the content. OnItemSizeChanged(0)
                // makes the list lay out again after UpdateRefreshTip set the row's height to 0.
                item.CachedRectTransform.localPosition = new Vector3(0, -mLoadingTipItemHeight, 0);
                loopListView.OnItemSizeChanged(0);
            }
        }
    }

    void UpdateContent()
    {
        // Both groups ignore input during the 0.5 s slide. The sequence's final callback turns
        // both back on.
        mailListCanvasGroup.interactable = false;
        mailDetailCanvasGroup.interactable = false;
        if (_currentStatus == MailPageStatus.MAIL_LIST)
        {
            // Insert at time 0 runs the detail panel's move in parallel with the list's move.
            // SetEase is chained on the sequence, so OutBack applies to the sequence as a whole.
            DOTween.Sequence().Append(
                mailListContent.DOLocalMoveX(0, 0.5f, false)).SetEase(Ease.OutBack).Insert(
                0, mailDetailContent.DOLocalMoveX(mailDetailContent.rect.width, 0.5f, false)).SetEase(Ease.OutBack).
                AppendCallback(() => {
                    mailListCanvasGroup.interactable = true;
                    mailDetailCanvasGroup.interactable = true;
                });
        }
        else if (_currentStatus == MailPageStatus.MAIL_CONTENT)
        {
            // This is the mirror case: the list slides out to the left by its own width while the
            // detail panel slides in to x = 0.
            DOTween.Sequence().Append(
                mailListContent.DOLocalMoveX(-mailListContent.rect.width, 0.5f, false)).SetEase(Ease.OutBack).Insert(
                0, mailDetailContent.DOLocalMoveX(0, 0.5f, false)).SetEase(Ease.OutBack).
                AppendCallback(() => {
                    mailListCanvasGroup.interactable = true;
                    mailDetailCanvasGroup.interactable = true;
                });
        }
    }

    void UpdateMailListContent()
    {
        textNoMail.gameObject.SetActive(MailManager.GetMails().Count <= 0);
        buttonDeleteAll.interactable = MailManager.CanDeleteAll();
        // Row count is the mails plus the refresh row, plus one more for the load-more row while
        // hasMoreData is set. For example, 3 mails with more pages gives 5 rows.
        if (!isInit)
        {
            isInit = true;
            if (!MailManager.hasMoreData)
            {
                loopListView.InitListView(MailManager.GetMails().Count + 1, OnGetItemByIndex);
            }
            else
            {
                loopListView.InitListView(MailManager.GetMails().Count + 2, OnGetItemByIndex);
            }
        }
        else
        {
            // A page index of 1 or less means the data came from a refresh; a higher index means a
            // later page was appended.
            if (MailManager.pageIndex <= 1)
            {
                OnDataSourceRefreshFinished();
            }
            else
            {
                OnDataSourceLoadMoreFinished();
            }
        }
    }

    void UpdateMailDetailContent()
    {
        textTitle.text = _mailDetail.title;
        textMessage.text = _mailDetail.message;
        // The localized format string gets the number of days left until the mail's expiry time.
        textRemainDays.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("MailRemainingDays"),
           DateTimeHelper.RemainDays(DateTimeHelper.GetDate(_mailDetail.expiryTime)));
        // Only these two attachment types are handled. For any other type, the attachment widgets
        // and buttons keep whatever visibility they had last.
        if (_mailDetail.attachmentType == EMMailAttachmentType.EMATTACHMENT_NONE)
        {
            imageAttachmentType.transform.parent.gameObject.SetActive(false);
            textAttachmentAmount.gameObject.SetActive(false);
            imageClaimed.gameObject.SetActive(false);
            buttonClaim.gameObject.SetActive(false);
            // A mail with no attachment can be deleted once it has been read. A coin mail also
            // needs its attachment claimed first.
            buttonDelete.gameObject.SetActive(_mailDetail.hasRead);
        }
        else if (_mailDetail.attachmentType == EMMailAttachmentType.EMATTACHMENT_MCOIN)
        {
            imageAttachmentType.transform.parent.gameObject.SetActive(true);
            textAttachmentAmount.gameObject.SetActive(true);
            textAttachmentAmount.text = _mailDetail.attachContent;
            imageClaimed.gameObject.SetActive(_mailDetail.attachClaimed);
            buttonClaim.gameObject.SetActive(!_mailDetail.attachClaimed);
            buttonDelete.gameObject.SetActive(_mailDetail.hasRead && _mailDetail.attachClaimed);
        }
    }

    void RefreshData()
    {
        if (isInit)
        {
            // Shrinks the list to just the refresh row while the request runs. A successful reply
            // restores the full count in OnDataSourceRefreshFinished.
            loopListView.SetListItemCount(1);
        }
        MailManager.RefreshData(() =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, string error) =>
        {
            if (success)
            {
                UpdateMailListContent();
            }
            else
            {
                // On failure the refresh tip is collapsed and the error, if any, is shown. The
                // loading overlay below is dismissed on both paths.
                mLoadingTipStatus = LoadingTipStatus.None;
                UpdateRefreshTip(loopListView.GetShownItemByItemIndex(0));
                if (!string.IsNullOrEmpty(error))
                {
                    TipManager.Instance().showTip(error);
                }
            }
            TipManager.Instance().DismissLoading();
        });
    }

    public void OnButtonClick(Button button)
    {
        // Buttons are routed by their GameObject name. Names not listed here are ignored.
        switch (button.name)
        {
            case "ButtonClaim":
                ClaimButtonClick();
                break;
            case "ButtonDelete":
                DeleteButtonClick();
                break;
            case "ButtonDeleteAll":
                DeleteAllButtonClick();
                break;
            case "ButtonHome":
                TabHomeClick();
                break;
            case "ButtonBag":
                BagButtonClick();
                break;
            case "ButtonPlay":
                PlayButtonClick();
                break;
            case "ButtonBookmark":
                BookmarkButtonClick();
                break;
            case "ButtonIAP":
                IAPButtonClick();
                break;
            case "ButtonSetting":
                SettingButtonClick();
                break;
            case "ButtonBack":
                BackButtonClick();
                break;
            default:
                break;
        }
    }

    void ClaimButtonClick()
    {
        MailManager.ClaimAttachment(_mailDetail.mailId,
            () =>
            {
                TipManager.Instance().ShowLoading(string.Empty);
            }, (bool success, string error) =>
            {
                if (success)
                {
                    // The mail is marked claimed locally and the detail is drawn again, which
                    // hides the claim button and shows the claimed image. User info is then
                    // refetched with no callbacks.
                    _mailDetail.attachClaimed = true;
                    UpdateMailDetailContent();
                    UserManager.GetUserInfo(null, null);
                }
                else
                {
                    TipManager.Instance().showTip(error);
                }
                TipManager.Instance().DismissLoading();
            });
    }

    void DeleteAllButtonClick()
    {
        MailManager.DeleteAllMail(() =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, string error) =>
        {
            // On success the loading overlay stays up, and the completion of RefreshData dismisses
            // it. WaitLoad is set first so that OnDataSourceRefreshFinished acts on the result.
            if (success)
            {
                mLoadingTipStatus = LoadingTipStatus.WaitLoad;
                RefreshData();
            }
            else
            {
                TipManager.Instance().showTip(error);
                TipManager.Instance().DismissLoading();
            }
        });
    }

    void DeleteButtonClick()
    {
        if (_mailDetail != null)
        {
            MailManager.DeleteMail(_mailDetail.mailId,
                () =>
                {
                    TipManager.Instance().ShowLoading(string.Empty);
                }, (bool success, string error) =>
                {
                    if (success)
                    {
                        // Goes back through the detail branch of BackButtonClick, which refetches
                        // the list and slides back to it.
                        BackButtonClick();
                    }
                    else
                    {
                        TipManager.Instance().showTip(error);
                    }
                    TipManager.Instance().DismissLoading();
                });
        }
    }

    void BookmarkButtonClick()
    {
        // The scene changes only if the token check succeeds. A failed check leaves the user on
        // this screen.
        TokenManager.CheckToken(null,
            (bool success, string msg) =>
            {
                if (success)
                {
                    SceneChangeManager.Instance.ChangeScene(SceneState.BOOKMARK_SCENE);
                }
            });
    }

    void TabHomeClick()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.HOME_SCENE);
    }

    void BagButtonClick()
    {
        TokenManager.CheckToken(() =>
        {
        },
        (bool success, string msg) =>
        {
            if (success)
            {
                SceneChangeManager.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
            }
        });
    }

    void PlayButtonClick()
    {
        // The room scene opens only if the random product exists and has a non-empty deviceNo.
        // Otherwise the click does nothing.
        Product product = ProductManager.GetRandomBean();
        if (product != null && !string.IsNullOrEmpty(product.deviceNo))
        {
            RoomManager.GetRoom().bean = product;
            AppsFlyerHandler.QuickStart();
            SceneChangeManager.Instance.ChangeScene(SceneState.ROOM_SCENE);
        }
    }

    void IAPButtonClick()
    {
        TokenManager.CheckToken(null,
            (bool success, string msg) =>
            {
                if (success)
                {
                    SceneChangeManager.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
                }
            });
    }

    void SettingButtonClick()
    {
        // Without a userId the settings scene opens. Otherwise the user-info scene opens.
        if (string.IsNullOrEmpty(UserManager.GetUser().userId))
        {
            SceneChangeManager.Instance.ChangeScene(SceneState.SETTING_SCENE);
        }
        else
        {
            SceneChangeManager.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
        }
    }

    void BackButtonClick()
    {
        switch (currentStatus)
        {
            case MailPageStatus.MAIL_LIST:
                TabHomeClick();
                break;
            case MailPageStatus.MAIL_CONTENT:
                // WaitLoad must be set before RefreshData, or OnDataSourceRefreshFinished would
                // skip resizing the list. The status change then starts the slide while the
                // request is still running.
                _mailDetail = null;
                mLoadingTipStatus = LoadingTipStatus.WaitLoad;
                RefreshData();
                currentStatus = MailPageStatus.MAIL_LIST;
                break;
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // The list index maps to rows this way: 0 is the refresh row, 1..Count is mails[index -
        // 1], and Count+1 is the load-more row. The load-more row is only requested while
        // hasMoreData makes the count Count+2.
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem2 item = null;

        if (index == 0)
        {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateRefreshTip(item);
            return item;
        }

        if (index == MailManager.GetMails().Count + 1)
        {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        int itemIndex = index - 1;
        // For example, index 3 reads mails[2]. A null entry yields no row.
        Mail mail = MailManager.GetMails()[itemIndex];
        if (mail == null)
        {
            return null;
        }
        item = listView.NewListViewItem(mailItemGO.name);
        MailItem mailItem = item.GetComponent<MailItem>();

        // The flag is recorded, but no one-time setup is attached to it here.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }

        mailItem.mail = mail;
        // A tap goes to OnMailItemClick, which fetches the detail before opening it.
        mailItem.onClickCallback = OnMailItemClick;
        return item;
    }

    public void OnMailItemClick(Mail mail)
    {
        MailManager.GetMailDetail(mail.mailId,
            () =>
            {
                TipManager.Instance().ShowLoading(string.Empty);
            }, (bool success, string error) =>
            {
                if (success)
                {
                    // The clicked mail object itself becomes the detail. It is drawn before the
                    // status change starts the slide.
                    _mailDetail = mail;
                    UpdateMailDetailContent();
                    currentStatus = MailPageStatus.MAIL_CONTENT;
                }
                else
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        TipManager.Instance().showTip(error);
                    }
                }
                TipManager.Instance().DismissLoading();
            });
    }

    void OnDragingLoadMore()
    {
        // Runs on every drag frame. It only changes state between None and WaitRelease, and does
        // nothing while a request is loading or the result is showing.
        if (loopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease
            )
        {
            return;
        }
        // Both the load-more row and the last mail row must be on screen. Otherwise the user has
        // not reached the bottom.
        var item = loopListView.GetShownItemByItemIndex(MailManager.GetMails().Count + 1);
        if (item == null)
        {
            return;
        }

        var lastItem = loopListView.GetShownItemByItemIndex(MailManager.GetMails().Count);
        if (lastItem == null)
        {
            return;
        }
        // The y of the last mail's bottom-left corner in viewport terms, plus the viewport size,
        // is compared with the tip height. For example, with an 800 viewport, -750 gives 50 and
        // stays idle, while -690 gives 110 and arms.
        float offset = loopListView.GetItemCornerPosInViewPort(lastItem, ItemCornerEnum.LeftBottom).y;
        if (offset + loopListView.ViewPortSize >= mLoadingTipItemHeight)
        {
            // An already armed state is left alone, so the tip is not redrawn on every frame.
            if (mLoadingTipStatus != LoadingTipStatus.None)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateLoadingTip(item);
        }
        else
        {
            // Dragging back below the threshold disarms only if the state was armed, and collapses
            // the row again.
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateLoadingTip(item);
        }
    }

    void OnEndDragLoadMore()
    {
        if (loopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease
            )
        {
            return;
        }
        var item = loopListView.GetShownItemByItemIndex(MailManager.GetMails().Count + 1);
        if (item == null)
        {
            return;
        }
        // Lets the list lay out again after the tip row's height changed during the drag, even if
        // nothing was armed.
        loopListView.OnItemSizeChanged(item.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateLoadingTip(item);
        // There is no start callback, so no loading overlay appears; the tip row shows the loading
        // text instead. A successful reply goes through UpdateMailListContent, which, with a page
        // index above 1, ends in OnDataSourceLoadMoreFinished.
        MailManager.LoadMoreData(null, (bool success, string error) =>
        {
            if (success)
            {
                UpdateMailListContent();
            }
            else
            {
                // On failure the row goes back to None, which hides it and collapses its height to
                // 0.
                mLoadingTipStatus = LoadingTipStatus.None;
                UpdateLoadingTip(item);
                if (!string.IsNullOrEmpty(error))
                {
                    TipManager.Instance().showTip(error);
                }
            }
        });
    }

    void OnDragingRefresh()
    {
        if (loopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease
            )
        {
            return;
        }
        var item = loopListView.GetShownItemByItemIndex(0);
        if (item == null)
        {
            return;
        }

        ScrollRect sr = loopListView.ScrollRect;
        // The content's y going below -100 means the list has been pulled down past one tip height
        // at the top.
        if (sr.content.localPosition.y < -mLoadingTipItemHeight)
        {
            if (mLoadingTipStatus != LoadingTipStatus.None)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateRefreshTip(item);
            // While armed, the refresh row sits at y = 200. Falling back under the threshold
            // returns it to the origin and collapses it.
            item.GetComponent<RectTransform>().localPosition = new Vector3(0, 200, 0);
        }
        else
        {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateRefreshTip(item);
            item.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }
    }

    void OnEndDragRefresh()
    {
        // A release refreshes only if the drag armed the refresh. RefreshData's success then
        // reaches OnDataSourceRefreshFinished through WaitLoad.
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        RefreshData();
    }

    void UpdateLoadingTip(LoopListViewItem2 item)
    {
        if (item == null)
        {
            return;
        }
        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();

        if (itemScript == null)
        {
            return;
        }
        // The pivot's x is forced to the center before resizing; its y is kept as it was.
        var pivot = itemScript.GetComponent<RectTransform>().pivot;
        pivot.x = 0.5f;
        itemScript.GetComponent<RectTransform>().pivot = pivot;
        if (mLoadingTipStatus == LoadingTipStatus.None)
        {
            itemScript.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
        {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("ReleaseToLoadMore");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("Loading");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded)
        {
            itemScript.mRoot.SetActive(false);
            itemScript.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("RefreshSuccess");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }

    void UpdateRefreshTip(LoopListViewItem2 item)
    {
        if (item == null)
        {
            return;
        }
        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();
        if (itemScript == null)
        {
            return;
        }
        var pivot = itemScript.GetComponent<RectTransform>().pivot;
        pivot.x = 0.5f;
        itemScript.GetComponent<RectTransform>().pivot = pivot;
        // Only None and WaitRelease change this row. In WaitLoad or Loaded only its pivot changes,
        // so it keeps its last shape until Update resets the state to None.
        if (mLoadingTipStatus == LoadingTipStatus.None)
        {
            itemScript.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
        {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("ReleaseToRefresh");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }

    public void OnDataSourceLoadMoreFinished()
    {
        if (loopListView.ShownItemCount == 0)
        {
            return;
        }
        // Acts only if this view started the load and set WaitLoad. Otherwise the call does
        // nothing.
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            mLoadingTipStatus = LoadingTipStatus.None;
            // For example, 25 mails with no more pages gives 26 rows and drops the load-more row.
            // RefreshAllShownItem then redraws the visible rows from the new data.
            if (!MailManager.hasMoreData)
            {
                loopListView.SetListItemCount(MailManager.GetMails().Count + 1, false);
            }
            else
            {
                loopListView.SetListItemCount(MailManager.GetMails().Count + 2, false);
            }
            loopListView.RefreshAllShownItem();
        }
    }

    public void OnDataSourceRefreshFinished()
    {
        if (loopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            mLoadingTipStatus = LoadingTipStatus.Loaded;
            // Row 0 is read before the count changes, so the refresh row that is already on screen
            // gets the Loaded state.
            var item = loopListView.GetShownItemByItemIndex(0);
            if (!MailManager.hasMoreData)
            {
                loopListView.SetListItemCount(MailManager.GetMails().Count + 1, false);
            }
            else
            {
                loopListView.SetListItemCount(MailManager.GetMails().Count + 2, false);
            }
            UpdateRefreshTip(item);
            // Scrolls back to the top with zero offset, so the refreshed list starts at its first
            // row.
            loopListView.MovePanelToItemIndex(0, 0);
        }
    }
}
