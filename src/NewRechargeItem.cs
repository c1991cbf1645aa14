/*
 * Renders one recharge product in a shop list and animates limited packs. Init wires both buy
 * buttons to BuyClick, which passes the stored product to showBuyConfirmPopUp. SetItemData chooses
 * the layout from packType: 1 gets the limit button, special background and black text, and any
 * other value gets the normal layout. FixedUpdate slides a mask every physics step and swaps the
 * limit and count panels every animationRate seconds. Both animations skip only packType 0.
 * SetItemData must run before the first FixedUpdate, because both animations read data.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class NewRechargeItem : MonoBehaviour {
 
	private RechargeProduct data;

    public Image        planeBg;
    public Image        splitter;
	public Sprite		normalBg;
	public Sprite		specialBg;

    public Button buyButton;
    public Button buyButtonLimit;

	public Image iconImage;
    public Image limitImage;

    public GameObject rechargeName;
    public Text rechargeNameNum;

    public GameObject limitPlane;
    public GameObject numPlane;
    public Text limitCount;
    public Text limitTime;

    public Text rechargeNum1;
    public Text rechargeNum2;
    public Text textCost;

    //  animation stuff

    public GameObject gameObjectMask;
    public GameObject gameObjectMaskStart;
    public GameObject gameObjectMaskEnd;

    /// <summary>
    /// Seconds between limit and count panel swaps.
    /// </summary>
    private float   animationRate = 2f;
    /// <summary>
    /// This is the Time.time at which the next swap is due. It starts at 0, so the first
    /// FixedUpdate after time zero swaps at once.
    /// </summary>
    private float   nextAnimation;
    /// <summary>
    /// Tolerance in world units on x and z for deciding that the mask has reached
    /// gameObjectMaskEnd.
    /// </summary>
    private float   delta = 0.2f;

    /// <summary>
    /// Assigned by the owner. BuyClick passes it the stored product and does nothing while it is
    /// null.
    /// </summary>
    public System.Action<RechargeProduct> showBuyConfirmPopUp = null;

    private void FixedUpdate() {
        // setup out mask

        AnimationMask();

        // setup limit
        if (Time.time > nextAnimation) {
            // The next swap is scheduled from the current time rather than from the previous due
            // time, so a late step delays later swaps instead of triggering catch-up swaps.
            nextAnimation = Time.time + animationRate;
            AnimationDetail();
        }
    }

    /// <summary>
    /// Call this once per instance: each call adds another listener, so one click would then run
    /// BuyClick several times.
    /// </summary>
    public void Init() 
	{
		buyButton.onClick.AddListener(BuyClick);
        buyButtonLimit.onClick.AddListener(BuyClick);

    }

    private void BuyClick() {

        if (showBuyConfirmPopUp != null) {
            showBuyConfirmPopUp(data);
        }
    }
    public void SetItemData(RechargeProduct itemData, int itemIndex)
    {
        data = itemData;

        // packType 1 is the limited pack; the else branch handles every other value.
        if (data.packType == 1) {
            // Icon coins_0 is used only for limited packs, while other packs use coins_1 to
            // coins_7.
            iconImage.sprite = Resources.Load<Sprite>(string.Format("Images/NewRecharge/coins_{0}", 0));

            buyButton.gameObject.SetActive(false);
            buyButtonLimit.gameObject.SetActive(true);

            planeBg.sprite = specialBg;
            limitPlane.SetActive(true);
            numPlane.SetActive(true);

            limitCount.text = string.Format(LocalizationManager.GetTermTranslation("BuyLimit"), itemData.purchaseLimit);
            // Both the limit count and the expiry layout come from localized format strings, so
            // the translation decides the wording and date pattern.
            limitTime.text = itemData.endTime.GetDate().ToString(LocalizationManager.GetTermTranslation("BuyTimeExpiry"));

            ChangeTextColor(data.packType);

            // Set all the colours
            splitter.color = ColorHelper.StringToColor("#2D5D87");
            // Each Find requires a child named exactly "Text" or "PlusSign" under that object.
            rechargeName.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            numPlane.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            numPlane.transform.Find("PlusSign").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            rechargeNameNum.color = ColorHelper.StringToColor("#000000");
            rechargeNum1.color = ColorHelper.StringToColor("#000000");
            rechargeNum2.color = ColorHelper.StringToColor("#000000");
            textCost.color = ColorHelper.StringToColor("#000000");
            limitCount.color = ColorHelper.StringToColor("#000000");
            limitTime.color = ColorHelper.StringToColor("#000000");
            
            // The item ends up showing numPlane, and AnimationDetail then alternates it with
            // limitPlane.
            limitPlane.SetActive(false);

            // A limit of zero or less makes the button non-interactable, so it raises no click,
            // and greys its label.
            if (itemData.purchaseLimit <= 0) {
                buyButtonLimit.interactable = false;
                buyButtonLimit.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#586366");
            } else {
                buyButtonLimit.interactable = true;
                buyButtonLimit.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#ffffff");
            }

        } else {
            // Show all the icons 

            int coinPromotionIconIndex = 1;
            // Uses the last decimal digit of productId: 1 to 7 map directly, 8 and 9 clamp to 7,
            // and 0 or a negative remainder keeps 1. For example, 23 gives coins_3, 38 gives
            // coins_7, and 40 gives coins_1.
            if (itemData.productId % 10 > 0 && itemData.productId % 10 <= 7) {
                coinPromotionIconIndex = itemData.productId % 10;
            } else if (itemData.productId % 10 > 7) {
                coinPromotionIconIndex = 7;
            }

            iconImage.sprite = Resources.Load<Sprite>(string.Format("Images/NewRecharge/coins_{0}", coinPromotionIconIndex));

            buyButton.gameObject.SetActive(true);
            buyButtonLimit.gameObject.SetActive(false);

            // Set all the type colours 
            limitPlane.SetActive(false);
            numPlane.SetActive(true);
            
            planeBg.sprite = normalBg;

            ChangeTextColor(data.packType);

            // Overwrites the limit text from any earlier call with a count of 0, even though
            // limitPlane stays hidden here.
            limitCount.text = string.Format(LocalizationManager.GetTermTranslation("BuyLimit"), 0);
        }

        // The headline is base plus bonus: mCoin 100 and mCoinBonus 20 show 120, with 100 and 20
        // in the two detail fields.
        rechargeNameNum.text = (itemData.mCoin + itemData.mCoinBonus).ToString();
        rechargeNum1.text = (itemData.mCoin).ToString();
        rechargeNum2.text = (itemData.mCoinBonus).ToString();
        // BuyPrice receives currencyType and the price with two decimals, so 4.5 becomes "4.50".
        textCost.text = string.Format(LocalizationManager.GetTermTranslation("BuyPrice"), itemData.currencyType, itemData.currencyPrice.ToString("F2"));

    }

    /// <summary>
    /// type 1 gets black text and one splitter colour; any other value gets white text and another
    /// splitter colour.
    /// </summary>
    private void ChangeTextColor(int type) {
        if (type == 1) {
            // Set all the colours
            splitter.color = ColorHelper.StringToColor("#2D5D87");
            rechargeName.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            numPlane.transform.Find("Text").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            numPlane.transform.Find("PlusSign").GetComponent<Text>().color = ColorHelper.StringToColor("#000000");
            rechargeNameNum.color = ColorHelper.StringToColor("#000000");
            rechargeNum1.color = ColorHelper.StringToColor("#000000");
            rechargeNum2.color = ColorHelper.StringToColor("#000000");
            textCost.color = ColorHelper.StringToColor("#000000");
            limitCount.color = ColorHelper.StringToColor("#000000");
            limitTime.color = ColorHelper.StringToColor("#000000");
        } else {
            // Set all the colours

            splitter.color = ColorHelper.StringToColor("#EBC26F");
            rechargeName.transform.Find("Text").GetComponent<Text>().color  = ColorHelper.StringToColor("#ffffff");
            numPlane.transform.Find("Text").GetComponent<Text>().color      = ColorHelper.StringToColor("#ffffff");
            numPlane.transform.Find("PlusSign").GetComponent<Text>().color  = ColorHelper.StringToColor("#ffffff");
            rechargeNameNum.color = ColorHelper.StringToColor("#ffffff");
            rechargeNum1.color = ColorHelper.StringToColor("#ffffff");
            rechargeNum2.color = ColorHelper.StringToColor("#ffffff");
            textCost.color = ColorHelper.StringToColor("#ffffff");
            limitCount.color = ColorHelper.StringToColor("#ffffff");
            limitTime.color = ColorHelper.StringToColor("#ffffff");
        }   
    }

    /// <summary>
    /// Moves the mask toward gameObjectMaskEnd at 5 units per second, which is 0.1 per step at a
    /// 0.02 s fixed step. Once the mask is within delta of the end on both x and z, it jumps back
    /// to gameObjectMaskStart, so the sweep loops. The y axis is not compared.
    /// </summary>
    private void AnimationMask() {
        if (data.packType == 0) {
            return;
        }

        if (gameObjectMask.transform.position.x > (gameObjectMaskEnd.transform.position.x - delta) &&
            gameObjectMask.transform.position.x < (gameObjectMaskEnd.transform.position.x + delta)) {
            if (gameObjectMask.transform.position.z > (gameObjectMaskEnd.transform.position.z - delta) &&
                gameObjectMask.transform.position.z < (gameObjectMaskEnd.transform.position.z + delta)) {
                gameObjectMask.transform.position = gameObjectMaskStart.transform.position;
            }
        }
        gameObjectMask.transform.position = Vector3.MoveTowards
        (gameObjectMask.transform.position, gameObjectMaskEnd.transform.position, 5 * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Flips visibility based on limitPlane.activeSelf, so with a rate of 2 each panel shows for
    /// about 2 seconds.
    /// </summary>
    private void AnimationDetail() {
        if (data.packType == 0) {
            return;
        }

        if (limitPlane.activeSelf ) {
            limitPlane.SetActive(false);
            numPlane.SetActive(true);
        } else {
            limitPlane.SetActive(true);
            numPlane.SetActive(false);
        }
    }

}
