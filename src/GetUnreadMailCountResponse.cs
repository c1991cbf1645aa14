/*
 * Response giving the unread mail count in num_unread.
 */
using System;

[Serializable]
public class GetUnreadMailCountResponse : BaseResponse
{
    public int num_unread;
}
