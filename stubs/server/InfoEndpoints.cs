// Stand-in for the game's HTTP backend: app version check, banners and the partner link.
public static class InfoEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/validate/validate.json", () =>
        {
            lock (ServerData.Gate)
            {
                return Reply.Ok(new
                {
                    app_version = ServerData.AppVersion,
                    redirect_url = ServerData.RedirectUrl,
                    server_status = ServerData.ServerStatus,
                    notice = new { title = ServerData.NoticeTitle, description = ServerData.NoticeDescription },
                    av_custom_mode = ServerData.AvCustomMode,
                    avr_custom_mode = ServerData.AvrCustomMode,
                    app_version_review = ServerData.AppVersionReview,
                    maintenance_url = ServerData.MaintenanceUrl,
                });
            }
        });

        app.MapGet("/banner/banner.json", () =>
        {
            lock (ServerData.Gate)
            {
                return Reply.Ok(new
                {
                    version = ServerData.BannerVersion,
                    banner_domain = ServerData.BannerDomain,
                    banners = ServerData.Banners.Select(b => new
                    {
                        start_time = b.StartTime,
                        end_time = b.EndTime,
                        tap_event_type = b.TapEventType,
                        tap_content = b.TapContent,
                        img_path = b.ImgPath,
                        order = b.Order,
                    }).ToList(),
                });
            }
        });

        // The name is ignored and each banner gets the same blank 640 by 240 picture, where the
        // real server returns the named image.
        app.MapGet("/banner/{name}", (string name) => Results.Bytes(Images.Png(640, 240), "image/png"));

        app.MapGet("/web/link/getua", () => Reply.Ok(new { partner_link = ServerData.PartnerLink }));
    }
}
