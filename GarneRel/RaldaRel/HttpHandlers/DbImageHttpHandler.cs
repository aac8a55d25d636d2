/*
 * Serves a stored image picked by the id request parameter, with optional width and height, by
 * resolving it to a file path under the image folder. Files with a known MIME type are streamed
 * with cache headers; others get a redirect to the file's mapped URL.
 */
using System.Web;
using GarneRel.RaldaRel.Common;
using System.IO;
using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.HttpHandlers
{
    public class DbImageHttpHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext ctx)
        {
            int id = Utils.GetIntParameter("id");
            int? width = Utils.GetNullableIntParameter("width");
            int? height = Utils.GetNullableIntParameter("height");

            // A missing width or height is passed as 0.
            string filePath = Path.Combine(DbImage.GetImagePath(), DbImage.GetFile(SiteNavigation.GetHost(), id, width ?? 0, height ?? 0,false));

            string mime;
            if ((mime = WebUtils.GetKnownMime(filePath)) != null)
            {
                ctx.Response.ContentType = mime;

                WebUtils.SetCacheable(ctx.Response.Cache);
                ctx.Response.TransmitFile(filePath);
            }
            else
                ctx.Response.Redirect(SiteNavigation.UnMapPath(filePath));
        }

        public bool IsReusable
        {
            get { return false; }
        }

        #endregion
    }
}
