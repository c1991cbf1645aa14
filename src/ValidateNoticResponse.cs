/*
 * Notice carried in GetValidateResponse, with a title and a description.
 */
using System;

[Serializable]
public class ValidateNoticResponse
{
    public string title;
    public string description;
}
