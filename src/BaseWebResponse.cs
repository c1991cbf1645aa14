/*
 * Common status, error code and message fields; ZendeskManager treats a nonzero error_code as
 * failure.
 */
using System;

[Serializable]
public class BaseWebResponse
{
    public int status;
    public int error_code;
    public string message;
    public string error_message;
}
