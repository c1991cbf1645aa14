/*
 * Paged mail list: page_id and total_page describe the page and mail_data holds summaries, which
 * MailDetailResponse repeats alongside the message and attachment content.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetMailListResponse : BaseResponse
{
    public int page_id;
    public int total_page;
    public List<MailResponse> mail_data;
}

[Serializable]
public class MailResponse
{
    public int mail_id;
    public string title;
    public double expiry_time;
    public bool has_read;
    public int attach_type;
    public bool attach_claimed;
}
