// The host's scene and prefab tables: what the scene files and prefabs would hold that the code
// needs beyond the engine's placeholders (object names, buttons' wiring, animator events).
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register fills three tables: Host.Scenes with a builder per scene name, and Host.Prefabs and
/// Host.Assets with factories and ready objects. Program.Main calls it before loading the first
/// scene, so every name a scene or prefab loads is already in the tables.
/// </summary>
public static class Tables
{
    /// <summary>
    /// Popup registers each popup under this prefix plus its name, for example
    /// "Prefabs/Popup/ConfirmPopupView", so a lookup of a popup must use the same prefix.
    /// </summary>
    public const string PopupPath = "Prefabs/Popup/";

    public static void Register()
    {
        // Each scene entry creates that scene's root objects. The controllers' fields are read
        // right after AddComponent, so the builders rely on those fields being filled in already;
        // they only name, size, reparent and wire them.
        Host.Scenes["LaunchScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("Canvas").AddComponent<LaunchViewController>();
            new GameObject("DeepLinkView").AddComponent<DeepLinkView>();
        };
        Host.Scenes["HomeScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            // The home screen's two list views, its two category bars and its tab bar are all set
            // up from the fields of this one controller.
            var home = new GameObject("Canvas").AddComponent<HomeViewController>();
            BannerViewController banner = home.bannerViewController;
            // The banner list runs left to right, is 1080 by 400 and snaps. BannerItem is also
            // sized 1080 by 400, so one banner fills the view at a time.
            List(banner.mLoopListView, ListItemArrangeType.LeftToRight, 1080, 400).mItemSnapEnable = true;
            banner.dots = Resources.Load<GameObject>("BannerDot");
            // Both category controllers get the same item prefab and their own "ButtonFilter"
            // child, wired to that controller's OnButtonClick.
            foreach (CategoryViewController category in new[] { home.categoryViewController, home.categoryHeadViewController })
            {
                category.categoryItemGO = Resources.Load<GameObject>("CategoryItem");
                Button filter = Child<Button>(category.gameObject, "ButtonFilter");
                filter.onClick.AddListener(category.OnButtonClick);
            }
            // The product list runs top to bottom at 1080 by 1200. With ProductItem rows 520 high,
            // about two rows (1200 / 520 ≈ 2.3) show at once.
            List(home.productViewController.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1200);
            // The store button is renamed "ButtonShop" so that a console line "ButtonShop" finds
            // it with GameObject.Find in Program.Command.
            home.buttonStore.name = "ButtonShop";
            home.buttonStore.onClick.AddListener(() => home.OnButtonClick(home.buttonStore));
            // Each tab button is created under a "TabBar" child and passes itself to
            // home.OnButtonClick.
            TabBar(home.gameObject, home.OnButtonClick, "ButtonHome", "ButtonBag", "ButtonBookmark", "ButtonIAP", "ButtonMail", "ButtonSetting");
            // This must come after TabBar, because Find looks up the "TabBar/ButtonMail" path that
            // TabBar creates; the unread badge then sits on the mail tab.
            home.imageUnread.transform.SetParent(home.transform.Find("TabBar/ButtonMail"), false);
        };
        Host.Scenes["BookmarkScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var view = new GameObject("Canvas").AddComponent<BookmarkViewController>();
            BookmarkProductViewController products = view.bookmarkProductViewController;
            UserBookmarkedProductViewController pages = products.userBookmarkedProductViewController;
            // Both list controllers are moved under their scroll views, keeping their local
            // layout.
            products.transform.SetParent(view.bookmarkProductScrollView.transform, false);
            pages.transform.SetParent(view.userBookmarkedScrollView.transform, false);
            List(products.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1000);
            // Bookmark pages run left to right at 1080 by 240 and snap. UserBookmarkedProductItem
            // rows are also 1080 by 240 with four thumbnails, so one page of four shows at a time.
            List(pages.mLoopListView, ListItemArrangeType.LeftToRight, 1080, 240).mItemSnapEnable = true;
            pages.buttonEdit.gameObject.AddComponent<Image>();
            // The "Edit" text lets Program.Labelled find the button by its label: it matches the
            // Text, then climbs the parents to the Button, which is a Selectable.
            Child<Text>(pages.buttonEdit.gameObject, "Text").text = "Edit";
            pages.buttonEdit.onClick.AddListener(pages.EnableDelete);
            // next and previous are plain objects; adding a Button makes them pressable and wires
            // them to page turns.
            pages.next.AddComponent<Button>().onClick.AddListener(pages.NextPage);
            pages.previous.AddComponent<Button>().onClick.AddListener(pages.PreviousPage);
            TabBar(view.gameObject, view.OnButtonClick, "ButtonBack", "ButtonHome", "ButtonBag", "ButtonBookmark", "ButtonIAP", "ButtonSetting");
        };
        Host.Scenes["RecordScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var view = new GameObject("Canvas").AddComponent<RecordViewController>();
            List(view.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1400);
            // ListItem destroys the scene's placeholder and returns the registered NewRecordItem
            // prefab's list item instead.
            view.itemPrefab = ListItem(view.itemPrefab, "NewRecordItem");
            // The back button is renamed "ButtonBack", the same name the tab bars use for their
            // back buttons.
            view.backBtn.name = "ButtonBack";
        };
        Host.Scenes["LoadingScene"] = () =>
        {
            var loading = new GameObject("Canvas").AddComponent<LoadingViewController>();
            Animator animator = loading.transitionAnimator;
            // The scene's callback object is destroyed and replaced by a callback on the
            // animator's own object, so the events that Map raises on that object reach it.
            UnityEngine.Object.Destroy(loading.transitionAnimationCallback.gameObject);
            loading.transitionAnimationCallback = animator.gameObject.AddComponent<AnimationCallback>();
            // The empty state name and "RoomTransitionEnd" each map to a "start" event and an
            // "end" event tagged @0.5.
            animator.Map("", "OnAnimationEvent:start", "OnAnimationEvent:end@0.5");
            animator.Map("RoomTransitionEnd", "OnAnimationEvent:start", "OnAnimationEvent:end@0.5");
            animator.gameObject.SetActive(false);
        };
        Host.Scenes["RoomScene"] = () =>
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            // In this scene the RoomController sits on the camera object, not on a Canvas; the
            // room and video views come from its fields.
            RoomController controller = camera.AddComponent<RoomController>();
            RoomViewController room = controller.roomViewController;
            VideoViewController video = controller.videoViewController;
            // The camera image gets a Button so it can be pressed by name from the console.
            video.imageCamera.gameObject.AddComponent<Button>();
            room.bookmarked.name = "Bookmarked";
            room.notBookmarked.name = "NotBookmarked";
            // Each of these images gets a Button so Program.Command can press it by object name.
            foreach (Image image in new[] { room.imageBack, room.imageRecharge, room.imageStartGame, room.imageCancelBook, room.imageClaw, room.imageBookmark, room.imageResultBack, room.imageResultAgain })
            {
                image.gameObject.AddComponent<Button>();
            }
            // The joystick is the object the "hold" and "release" console commands drive through
            // Host.Hold and Host.Release. Its claw control, fingClaw, sits under controlHolder and
            // is also pressable.
            UniJoyStick joyStick = room.imageJoyStick.gameObject.AddComponent<UniJoyStick>();
            joyStick.ball = Child<Image>(joyStick.gameObject, "ball");
            joyStick.fingClaw = Child<Image>(room.controlHolder, "fingClaw");
            joyStick.fingClaw.gameObject.AddComponent<Button>();
            // Both discount texts go into one list so that the room view handles them as a group.
            room.listDiscountGameObject.Add(room.textDiscountCost.gameObject);
            room.listDiscountGameObject.Add(room.textDiscountCostInCoin.gameObject);
            // The Under calls build the holders' hierarchy, so turning a holder on or off also
            // shows or hides the texts and images under it.
            Under(room.startGameHolder, room.imageStartGame);
            Under(room.cancelBookingHolder, room.imageCancelBook, room.textReserversFront);
            Under(Child<Image>(room.inCoinHolder, "TimeHolder").gameObject, room.textInCoinCountdownTime);
            // These calls keep no reference; they only add named images under the coin holder.
            Child<Image>(room.inCoinHolder, "ImageArrow");
            Child<Image>(room.inCoinHolder, "ImageMCoin");
            Under(room.inCoinHolder, room.buttonInCoin, room.textCostInCoin, room.textDiscountCostInCoin, room.imageCostInCoin);
            Under(room.controlHolder, room.imageJoyStick, room.imageClaw);
            Under(room.timeObject, room.textTime);
            Under(room.detailHolder, room.imageProductDetail, room.textCost, room.textDiscountCost, room.imageCost, room.textXCoinNumber);
            Under(room.resultHolder, room.textResultName, room.textResultAgain, room.imageResultBack, room.imageResultAgain);
            // These holders start hidden, so only the start and detail parts show when the room
            // opens.
            foreach (GameObject hidden in new[] { room.cancelBookingHolder, room.inCoinHolder, room.controlHolder, room.timeObject, room.resultHolder }) hidden.SetActive(false);
        };

        Host.Scenes["BackpackScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var bag = new GameObject("Canvas").AddComponent<BackpackViewController>();
            List(bag.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1200);
            // Both of the backpack's list prefabs are swapped for the registered ones; each one
            // adds a LoopListViewItem2, which ListItem needs.
            bag.refreshPrefab = ListItem(bag.refreshPrefab, "ReFreshAndLoadMoreItem");
            bag.itemPrefab = ListItem(bag.itemPrefab, "BackpackItem");
            foreach (Button button in new[] { bag.buttonAll, bag.buttonPostal, bag.buttonElectronicVolume, bag.buttonConfirm })
            {
                button.gameObject.AddComponent<Image>();
                // Each filter button gets an Image and an empty "Text" child for the view to write
                // its label into.
                Child<Text>(button.gameObject, "Text");
            }
            bag.backBtn.name = "ButtonBack";
            // The test component supplies the three panels; they are grouped under a "Panels"
            // child, and each filter button calls sendTop with its own panel.
            test panels = bag.gameObject.AddComponent<test>();
            var panelRoot = new GameObject("Panels");
            panelRoot.transform.SetParent(bag.transform, false);
            Under(panelRoot, panels.allprize, panels.evoucher, panels.tosend);
            bag.buttonAll.onClick.AddListener(() => panels.sendTop(panels.allprize));
            bag.buttonPostal.onClick.AddListener(() => panels.sendTop(panels.tosend));
            bag.buttonElectronicVolume.onClick.AddListener(() => panels.sendTop(panels.evoucher));
            TabBar(bag.gameObject, bag.OnButtonClick, "ButtonHome", "ButtonBag", "ButtonBookmark", "ButtonIAP", "ButtonSetting");
        };
        Host.Scenes["UserInfoScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var profile = new GameObject("Canvas").AddComponent<UserInfoViewController>();
            TabBar(profile.gameObject, profile.OnButtonClick, "ButtonHome", "ButtonBag", "ButtonBookmark", "ButtonIAP", "ButtonSetting");
        };
        Host.Scenes["AddressListScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            // Each address row is built from the registered NewAddressItem prefab.
            new GameObject("Canvas").AddComponent<AddressListViewController>().addressItemGO = Resources.Load<GameObject>("NewAddressItem");
        };
        Host.Scenes["AddressDetailScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("Canvas").AddComponent<AddressDetailViewController>();
        };
        Host.Scenes["ShippingOrderScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var orders = new GameObject("Canvas").AddComponent<ShippingOrderViewController>();
            List(orders.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1400);
            orders.itemPrefab = ListItem(orders.itemPrefab, "ShippingOrderItem");
        };

        Host.Scenes["MailScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var mail = new GameObject("Canvas").AddComponent<MailViewController>();
            List(mail.loopListView, ListItemArrangeType.TopToBottom, 1080, 1200);
            // The scene's placeholder mail item is destroyed before the registered MailItem prefab
            // takes its place.
            UnityEngine.Object.Destroy(mail.mailItemGO);
            mail.mailItemGO = Resources.Load<GameObject>("MailItem");
            Under(Child<Image>(mail.mailDetailContent.gameObject, "Attachment").gameObject, mail.imageAttachmentType);
            Under(mail.mailListContent.gameObject, mail.loopListView, mail.textNoMail, mail.buttonDeleteAll);
            // Detail fields go under the detail content and list parts under the list content, so
            // switching which content is active swaps the two screens.
            Under(mail.mailDetailContent.gameObject, mail.textTitle, mail.textMessage, mail.textRemainDays, mail.textAttachmentAmount, mail.imageClaimed, mail.buttonClaim, mail.buttonDelete);
            foreach (Button button in new[] { mail.buttonClaim, mail.buttonDelete, mail.buttonDeleteAll })
            {
                // The first character is replaced with "B", so a name such as buttonClaim becomes
                // ButtonClaim. This happens before the listener is added, so OnButtonClick gets
                // the renamed button. Each loop pass captures its own button.
                button.name = "B" + button.name.Substring(1);
                button.onClick.AddListener(() => mail.OnButtonClick(button));
            }
            TabBar(mail.gameObject, mail.OnButtonClick, "ButtonBack", "ButtonHome", "ButtonBag", "ButtonPlay", "ButtonBookmark", "ButtonIAP", "ButtonSetting");
        };

        Host.Scenes["RechargeScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var recharge = new GameObject("Canvas").AddComponent<RechargeViewController>();
            List(recharge.mLoopListView, ListItemArrangeType.TopToBottom, 1080, 1400);
            recharge.itemPrefab = ListItem(recharge.itemPrefab, "NewRechargeItem");
            // The recharge list's own refresh item is destroyed; only the registered
            // NewRechargeItem rows are used.
            UnityEngine.Object.Destroy(recharge.refreshItem.gameObject);
        };
        Host.Scenes["SettingScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var settings = new GameObject("Canvas").AddComponent<SettingViewController>();
            settings.buttonMusic.gameObject.AddComponent<Image>();
            // The start, register and login buttons go under the visitor view, and logout goes
            // under the about view, so each button shows or hides with its view.
            Under(settings.vistorView, settings.buttonStart, settings.buttonRegister, settings.buttonLogin);
            Under(settings.aboutView, settings.buttonLogout);
            TabBar(settings.gameObject, settings.OnButtonClick, "ButtonHome", "ButtonBag", "ButtonBookmark", "ButtonIAP", "ButtonSetting", "ButtonContactUs");
        };
        // The debug host screen: the hosts in inputs, a button per host set, Submit and Webview.
        Host.Scenes["HostScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("Canvas").AddComponent<HostView>();
            // The UiWebView object is what the console's "back" and "submit" commands act on
            // through UiWebViewPlugin.
            new GameObject("UiWebView").AddComponent<UiWebView>();
        };
        // The Facebook SDK's example menus.
        Host.Scenes["FacebookScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            foreach (string menu in new[] { "AccessTokenMenu", "AppLinks", "AppEvents" })
            {
                // These menu types cannot be named in code, so each is looked up by its full name
                // in the assembly that holds HomeViewController.
                new GameObject(menu).AddComponent(typeof(HomeViewController).Assembly.GetType("Facebook.Unity.Example." + menu));   // internal classes
            }
        };
        // The payment test screen: Login fills the bearer, Pay runs the drop-in.
        Host.Scenes["BraintreeScene"] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var screen = new GameObject("Canvas").AddComponent<CanvasScript>();
            new GameObject("Braintree").AddComponent<Braintree>();
            // Login and Pay are made as new named children, so the console can press them as
            // "ButtonLogin" and "ButtonPay".
            Child<Button>(screen.gameObject, "ButtonLogin").onClick.AddListener(screen.Login);
            Child<Button>(screen.gameObject, "ButtonPay").onClick.AddListener(screen.OnClick);
            // The overlay starts hidden.
            screen.overlay.SetActive(false);
        };

        // In the popup table, a name passed through Close makes that button close the popup; a
        // bare name only reports the click.
        Popup<ConfirmPopupView>("ConfirmPopupView", null, Close("ButtonConfirm"));
        Popup<XPointErrorPopupView>("XPointErrorPopupView", null, Close("ButtonConfirm"));
        Popup<YesNoPopupView>("YesNoPopupView", null, Close("ButtonYes"), Close("ButtonNo"));
        // None of the login popup's buttons close it; each only reports to the view.
        Popup<LoginPopupView>("LoginPopupView", null, "ButtonRegister", "ButtonXpoint", "ButtonGuest", "ButtonRules", "ButtonPolicy");
        Popup<PopupView>("TutorialPopupView", null, Close("ButtonYes"), Close("ButtonNo"));
        Popup<XPointPopupView>("XPointPopupView", null, "ButtonLogin", "ButtonRegister");
        // The group popup's setup loads both item prefabs that its rows are built from.
        Popup<GroupPopupView>("GroupPopupView", view =>
        {
            view.groupCategoryItemGO = Resources.Load<GameObject>("GroupCategoryItem");
            view.groupPriceItemGO = Resources.Load<GameObject>("GroupPriceFliterItem");
        }, Close("ButtonConfirm"), "ButtonReset");

        Popup<ItemDetailsPopUpView>("ItemDetailsPopUpView", view => view.imageGameObject.AddComponent<RawImage>(), Close("ButtonConfirm"));
        Popup<BagRecyclePopUpView>("BagRecyclePopUpView", null, Close("ButtonSubmit"));
        Popup<BuyAndRecycleSuccessPopUpView>("BuyAndRecycleSuccessPopUpView", null, Close("ButtonConfirm"));
        Popup<ShippingOrderDetailsPopUpView>("ShippingOrderDetailsPopUpView", view =>
        {
            // The tabs are renamed, given an Image, and wired to TabClick with the tab itself;
            // each loop pass captures its own tab.
            view.tabItems.name = "ItemsTab";
            view.tabRemark.name = "RemarkTab";
            foreach (Button tab in new[] { view.tabItems, view.tabRemark })
            {
                tab.gameObject.AddComponent<Image>();
                tab.onClick.AddListener(() => view.TabClick(tab));
            }
        }, Close("ButtonConfirm"));
        // Only the part after the last slash becomes the object name, so this root is named
        // "BackpackRecycleListItem".
        Prefab<BackpackRecycleListItem>("Prefabs/BackpackRecycleListItem", item => item.gameObject.AddComponent<Text>());
        Prefab<ShippingOrderListItem>("Prefabs/ShippingOrderListItem", item => item.productImageGameObject.AddComponent<RawImage>());
        Prefab<ShippingOrderListItemRemark>("Prefabs/ShippingOrderListItemRemark", null);
        Prefab<BackpackItem>("BackpackItem", item =>
        {
            // Rows are 1080 by 200. The LoopListViewItem2 lets ListItem take the component from
            // this prefab; the Under calls build the row's sub-parts.
            Size(item, 1080, 200);
            item.gameObject.AddComponent<LoopListViewItem2>();
            Under(item.buttonCell.gameObject, item.productName);
            Under(item.recoverHolder, item.recoverNum);
            Under(item.stateHolder, item.stateDetail);
        });
        Prefab<ShippingOrderItem>("ShippingOrderItem", item =>
        {
            Size(item, 1080, 160);
            item.gameObject.AddComponent<LoopListViewItem2>();
            // The whole row is a Button that opens its details popup.
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.ShowDetailsPopUp);
        });
        Popup<BuyMCoinConfirmPopupView>("BuyMCoinConfirmPopupView", null, Close("ButtonYes"), Close("ButtonNo"));
        Popup<UserZendeskRegisterFormPopupView>("UserZendeskRegisterFormPopupView", null, "ButtonYes", Close("ButtonNo"));
        // This is a 120 by 120 sprite, registered as the asset "Images/placeholder".
        Host.Assets["Images/placeholder"] = Sprite.Create(new Texture2D(120, 120) { name = "placeholder" }, new Rect(0, 0, 120, 120), Vector2.zero);
        Prefab<NewRechargeItem>("NewRechargeItem", item =>
        {
            Size(item, 1080, 240);
            item.gameObject.AddComponent<LoopListViewItem2>();
            Under(item.buyButton.gameObject, item.rechargeNameNum);
            Child<Text>(item.rechargeName, "Text");
            Child<Text>(item.buyButtonLimit.gameObject, "Text");
            Child<Text>(item.numPlane, "Text");
            Child<Text>(item.numPlane, "PlusSign");
            Under(item.numPlane, item.rechargeNum1, item.rechargeNum2);
        });
        // The bounds are inclusive, so eight sprites are registered, coins_0 through coins_7, each
        // 64 by 64.
        for (int i = 0; i <= 7; i++)
        {
            Host.Assets["Images/NewRecharge/coins_" + i] = Sprite.Create(new Texture2D(64, 64) { name = "coins_" + i }, new Rect(0, 0, 64, 64), Vector2.zero);
        }
        Prefab<MailItem>("MailItem", item =>
        {
            Size(item, 1080, 160);
            item.gameObject.AddComponent<LoopListViewItem2>();
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnItemClick);
        });
        Prefab<NewAddressItem>("NewAddressItem", item =>
        {
            item.gameObject.AddComponent<Button>();
            Under(item.addressContentGO, item.textName, item.textPhone, item.textEmail, item.textAddress);
            Child<Button>(item.addressContentGO, "ButtonEdit").onClick.AddListener(item.OnEditAdressClicked);
            Child<Button>(item.addContentGO, "ButtonAdd").onClick.AddListener(item.OnCreatAdressClicked);
        });

        Host.Assets["Musics/bgm_01"] = new AudioClip { name = "bgm_01" };
        // The one music source AudioManager keeps for the whole game outlives the scene that made it.
        Prefab<AudioSource>("Prefabs/AudioSource", source => UnityEngine.Object.DontDestroyOnLoad(source.gameObject));
        // BannerDot is a bare Image root, with no setup.
        Prefab<Image>("BannerDot", null);
        Prefab<BannerItem>("BannerItem", item =>
        {
            Size(item, 1080, 400);
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.BannerClick);
        });
        Prefab<CategoryItem>("CategoryItem", null);
        // Each group category row loads the CategoryToggle prefab for its toggles.
        Prefab<GroupCategoryItem>("GroupCategoryItem", item => item.categoryToggleGO = Resources.Load<GameObject>("CategoryToggle"));
        Prefab<CategoryToggle>("CategoryToggle", item =>
        {
            // The title is moved under the toggle, and the toggle reports value changes to
            // OnToggleClick.
            item.textTitle.transform.SetParent(item.toggle.transform, false);
            item.toggle.onValueChanged.AddListener(item.OnToggleClick);
        });
        Prefab<GroupPriceFliterItem>("GroupPriceFliterItem", item =>
        {
            item.inputMinPrice.onEndEdit.AddListener(item.OnMinPriceEndEdit);
            item.inputMaxPrice.onEndEdit.AddListener(item.OnMaxPriceEndEdit);
        });
        Prefab<RefreshAndLoadMoreItem>("ReFreshAndLoadMoreItem", item =>
        {
            // The text is moved under mRoot; the added LoopListViewItem2 lets the backpack use it
            // as a list prefab.
            item.mText.transform.SetParent(item.mRoot.transform, false);
            item.gameObject.AddComponent<LoopListViewItem2>();
        });
        Prefab<ProductListItem>("ProductItem", row =>
        {
            Size(row, 1080, 520);
            // Each row gets two cards, Product0 and Product1. Each card is pressable and is added
            // to mItemList in that order.
            for (int i = 0; i < 2; i++)
            {
                ProductItemDetail card = Child<ProductItemDetail>(row.gameObject, "Product" + i);
                card.rawImageGO.AddComponent<RawImage>();
                card.listDiscountGameObject.Add(card.textDiscountPrice.gameObject);
                card.gameObject.AddComponent<Button>().onClick.AddListener(card.OnProductClick);
                row.mItemList.Add(card);
            }
        });
        Prefab<UserBookmarkedProductListItem>("UserBookmarkedProductItem", row =>
        {
            Size(row, 1080, 240);
            // Each row gets four thumbnails, Bookmark0 through Bookmark3, each with a delete
            // button. The outline starts hidden.
            for (int i = 0; i < 4; i++)
            {
                UserBookmarkedProductItemDetail thumb = Child<UserBookmarkedProductItemDetail>(row.gameObject, "Bookmark" + i);
                thumb.rawImageGO.AddComponent<RawImage>();
                thumb.gameObject.AddComponent<Button>().onClick.AddListener(thumb.OnProductClick);
                thumb.buttonDelete.AddComponent<Button>().onClick.AddListener(thumb.RemoveBookmark);
                thumb.outline.SetActive(false);
                row.mItemList.Add(thumb);
            }
        });
        Prefab<NewRecordItem>("NewRecordItem", item =>
        {
            Size(item, 1080, 200);
            item.productImage.AddComponent<RawImage>();
            item.gameObject.AddComponent<LoopListViewItem2>();
        });
    }

    // A prefab whose root carries T, set up further by setup.
    static void Prefab<T>(string name, Action<T> setup) where T : Component
    {
        // Each call to the stored factory builds a new object. For example, "Prefabs/AudioSource"
        // gives a root named "AudioSource", and a name with no slash is kept whole, because
        // LastIndexOf returns -1, plus 1 gives 0. A null setup is skipped.
        Host.Prefabs[name] = () =>
        {
            T root = new GameObject(name.Substring(name.LastIndexOf('/') + 1)).AddComponent<T>();
            setup?.Invoke(root);
            return root.gameObject;
        };
    }

    // A list's item prefab from the prefab table, in place of the scene's placeholder.
    static LoopListViewItem2 ListItem(LoopListViewItem2 placeholder, string name)
    {
        // This destroys the placeholder and returns the loaded prefab's LoopListViewItem2, so the
        // named prefab must add one; the prefabs used with it here all do.
        UnityEngine.Object.Destroy(placeholder.gameObject);
        return Resources.Load<GameObject>(name).GetComponent<LoopListViewItem2>();
    }

    static void Under(GameObject parent, params Component[] children)
    {
        // worldPositionStays is false, so each child keeps its local position and size under the
        // new parent.
        foreach (Component child in children) child.transform.SetParent(parent.transform, false);
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        // A new child is created on every call, even when the parent already has a child with that
        // name.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The cast needs the component's transform to be a RectTransform; otherwise it throws
    /// InvalidCastException.
    /// </summary>
    static void Size(Component c, float width, float height)
    {
        ((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// The list is returned so a caller can go on to set mItemSnapEnable on it.
    /// </summary>
    static LoopListView2 List(LoopListView2 list, ListItemArrangeType arrange, float width, float height)
    {
        list.mArrangeType = arrange;
        Size(list, width, height);
        return list;
    }

    // The bottom bar: each button reports itself to the view.
    static void TabBar(GameObject view, Action<Button> onClick, params string[] names)
    {
        var bar = new GameObject("TabBar");
        bar.transform.SetParent(view.transform, false);
        foreach (string name in names)
        {
            // A ButtonColorTintGroup is held as a Button, and the listener passes that button to
            // the view's handler; each loop pass captures its own button.
            Button button = Child<ButtonColorTintGroup>(bar, name);
            button.onClick.AddListener(() => onClick(button));
        }
    }

    // A button name marked to close its popup (OnButtonClickWithClose) rather than only report.
    static string Close(string name) { return "!" + name; }

    // A popup prefab: Canvas, CanvasGroup and an Animator whose "Close" animation ends in Close();
    // the dim background closes the popup; each named button reports to the view; setup does the rest.
    static void Popup<T>(string name, Action<T> setup, params string[] buttons) where T : PopupView
    {
        // Each lookup builds a fresh popup.
        Host.Prefabs[PopupPath + name] = () =>
        {
            var go = new GameObject(name);
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasGroup>();
            // The animator's "Close" state maps to the popup's Close call, so a close runs through
            // that animation.
            go.AddComponent<Animator>().Map("Close", "Close");
            T view = go.AddComponent<T>();
            // The dim background is renamed "DimBg" and wired to close the popup.
            view.buttonDimBg.name = "DimBg";
            Wire(view, view.buttonDimBg, true);
            foreach (string b in buttons)
            {
                // The close marker is trimmed, so "!ButtonConfirm" makes a button named
                // "ButtonConfirm" whose click closes the popup.
                var button = new GameObject(b.TrimStart('!')).AddComponent<Button>();
                button.transform.SetParent(go.transform, false);
                Wire(view, button, b.StartsWith("!"));
            }
            // Setup runs after the buttons exist, so it can use or change them.
            setup?.Invoke(view);
            return go;
        };
    }

    static void Wire(PopupView view, Button button, bool close)
    {
        button.onClick.AddListener(() =>
        {
            // close picks between the view's closing handler and its report-only handler.
            if (close) view.OnButtonClickWithClose(button);
            else view.OnButtonClick(button);
        });
    }
}
