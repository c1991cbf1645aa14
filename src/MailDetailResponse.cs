/*
 * Full mail content: the summary fields of MailResponse plus the message body and an attachment
 * content string.
 */
using System;

[Serializable]
public class MailDetailResponse : BaseResponse
{
    public int mail_id;
    public string title;
    public string message;
    public double expiry_time;
    public bool has_read;
    public int attach_type;
    public bool attach_claimed;
    public string attach_content;
}
