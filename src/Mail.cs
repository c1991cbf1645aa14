/*
 * One mailbox message with read state and expiry time. It has an optional attachment whose kind is
 * given by attachmentType, with a claimed flag and its content.
 */
using UnityEngine;

public class Mail
{
    public int mailId;                      // 信件ID
    public string title;                    // 信件標題
    public string message;                  // 信件內容
    public double expiryTime;               // 信件時效
    public bool hasRead;
    public EMMailAttachmentType attachmentType; // 0 for no attachment, 1 for text coupon, 2 for cash coupon.
    public bool attachClaimed;                    // 附件是否領取
    public string attachContent;                // 附件內容 codes, or precentage
}
