/*
 * Web response that adds a nonce string to BaseWebResponse's fields.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopCreateNonceResponse:BaseWebResponse
{
    public string nonce;
}
