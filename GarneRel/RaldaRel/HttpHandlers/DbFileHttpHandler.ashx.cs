/*
 * Serves a file looked up by the current host and the "name" parameter, streaming files of known
 * MIME type with cache headers and redirecting others to their URL.
 */
using System.Web;
using System.Web.SessionState;
using GarneRel.RaldaRel.Common;
using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.HttpHandlers
{
    public class DbFileHttpHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext ctx)
        {
            var file = ((DbFileBase)new DbFile()).GetFile(SiteNavigation.GetHost(), Utils.GetParameter("name"));

            // When no file is found, the request ends with an empty response.
            if (string.IsNullOrEmpty(file))
                return;

            string type;

            // A null MIME type means the type is unknown, so the branch below redirects instead of
            // sending the file.
            if (null != (type = Common.WebUtils.GetKnownMime(file)))
            {
                ctx.Response.ContentType = type;

                Common.WebUtils.SetCacheable(ctx.Response.Cache);

                ctx.Response.TransmitFile( file );
            }
            else
                ctx.Response.Redirect( SiteNavigation.UnMapPath( file ) );
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
