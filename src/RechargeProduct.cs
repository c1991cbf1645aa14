/*
 * Purchasable recharge product with its price and currency, coin amount and bonus, purchase limit,
 * store info, and a pack id and type with start and end times.
 */
using UnityEngine;

public class RechargeProduct
{
    public int productId;
    public string productName;
    public string currencyType;
    public float currencyPrice;
    public int mCoin;
    public int mCoinBonus;

    public int purchaseLimit;
    public string storeInfo;

    public int packId;
    public int packType;
    public long startTime;
    public long endTime;
}
