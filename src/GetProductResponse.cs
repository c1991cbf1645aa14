/*
 * Response wrapping a single HomeProductResponse in its data field.
 */
using System;

[Serializable]
public class GetProductResponse : BaseResponse
{
    public HomeProductResponse data;
}
