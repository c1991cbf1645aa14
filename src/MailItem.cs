/*
 * One row of the mailbox: the mail's title, whether it was read, its unclaimed attachment and the
 * days it has left. A tap hands the mail to onClickCallback.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MailItem : MonoBehaviour
{
    public Text textTitle;
    public Text textRemainDays;
    public GameObject imageUnread;
    public GameObject imageAttachment;

    public Action<Mail> onClickCallback;

    private Mail _mail;

    public Mail mail
    {
        set
        {
            _mail = value;
            UpdateContent();
        }
    }

    private void UpdateContent()
    {
        textTitle.text = _mail.title;
        textRemainDays.text = string.Format(LocalizationManager.GetTermTranslation("MailRemainingDays"), DateTimeHelper.RemainDays(DateTimeHelper.GetDate(_mail.expiryTime)));
        imageUnread.SetActive(!_mail.hasRead);
        imageAttachment.SetActive(_mail.attachmentType != EMMailAttachmentType.EMATTACHMENT_NONE && !_mail.attachClaimed);
    }

    public void OnItemClick()
    {
        if (onClickCallback != null)
        {
            onClickCallback(_mail);
        }
    }
}
