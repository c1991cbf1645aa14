/*
 * Validation response with app versions, redirect and maintenance URLs, a server status, custom
 * mode values and a notice.
 */
using System;

[Serializable]
public class GetValidateResponse
{
    public string app_version;
    public string redirect_url;
    public int server_status;
    public ValidateNoticResponse notice;
    public int av_custom_mode;
    public int avr_custom_mode;
    public string app_version_review;
    public string maintenance_url;
}
