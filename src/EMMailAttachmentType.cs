/** 邮件附件类型
*/
public enum EMMailAttachmentType
{
    /// <summary>
    /// Zero means no attachment and is also the default for an unset field.
    /// </summary>
    EMATTACHMENT_NONE = 0 ,      //没有附件
    EMATTACHMENT_MCOIN = 1,      //游戏币
}
