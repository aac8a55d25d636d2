/*
 * Sends the image file that DbImage picks for the current host and the requested id and size,
 * streaming files of known type with caching and redirecting to the URL of any other.
 */
using System.IO;
using System.Web;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.HttpHandlers {
    public class DbImageHttpHandler : IHttpHandler {
        public void ProcessRequest(HttpContext ctx) {
            int id = Utils.GetIntParameter("id");
            int? width = Utils.GetNullableIntParameter("width");
            int? height = Utils.GetNullableIntParameter("height");

            string imageLocation = DbImage.GetImagePath();
            string webDomainName = SiteNavigation.GetHost();
            // A missing width or height is passed to DbImage.GetFile as 0.
            string imageToSendPath =
                Path.Combine(imageLocation,
                DbImage.GetFile(webDomainName, id, width ?? 0, height ?? 0, false));

            string mime;
            // When GetKnownMime returns null, the else branch redirects the browser to the file's
            // URL instead of streaming it.
            if ((mime = WebUtils.GetKnownMime(imageToSendPath)) != null) {
                ctx.Response.ContentType = mime;
                WebUtils.SetCacheable(ctx.Response.Cache);
                ctx.Response.TransmitFile(imageToSendPath);
            } else
                ctx.Response.Redirect(SiteNavigation.UnMapPath(imageToSendPath));
        }

        public bool IsReusable {
            get {
                // False tells ASP.NET not to reuse this instance for other requests.
                return false;
            }
        }
    }
}
