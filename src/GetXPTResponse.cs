/*
 * Response carrying an integer xpoint value on top of BaseResponse.
 */
using System;

[Serializable]
public class GetXPTResponse : BaseResponse
{
    public int xpoint;
}
