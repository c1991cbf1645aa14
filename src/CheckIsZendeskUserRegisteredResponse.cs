/*
 * Response whose registered string ZendeskManager copies into the shared Zendesk info when
 * non-null.
 */
using System;

[Serializable]
public class CheckIsZendeskUserRegisteredResponse :BaseWebResponse
{
    public string registered;
}
