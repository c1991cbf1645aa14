/*
 * Receipt verification payload plus two shapes for parsing store receipts; ReceiptRequest declares
 * public fields, not properties, so BaseRequest's reflection-based ToDictParas and ToJson leave
 * them out.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class ReceiptRequest : BaseRequest
{
    public int product_id;
    public string transaction_id;
    public string receipt;
    public string device_type;
    public string signature;
}

[System.Serializable]
public class ReceiptJson
{
    public string TransactionID;
    public string Payload;
    public string Store;
}

[System.Serializable]
public class AndroidReceiptJson
{
    public string json;
    public string signature;
}
