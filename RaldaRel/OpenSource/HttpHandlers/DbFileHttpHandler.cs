/*
 * Looks up a file path for the current host and the "name" request parameter, then streams that
 * file with its MIME type and cache headers, or redirects to its URL when the type is unknown.
 */
using System.Web;
using RaldaRel.OpenSource.Core;



namespace RaldaRel.OpenSource.HttpHandlers
{
public class DbFileHttpHandler : IHttpHandler
{
	#region IHttpHandler Members

	public void ProcessRequest(HttpContext ctx)
	{
		DbFile dbFile = new DbFile();
		
		string fn = dbFile.GetFile(SiteNavigation.GetHost(), Utils.GetParameter("name"), false);
		// When no path is found, the handler returns without setting a content type or writing the
		// file.
		if (string.IsNullOrEmpty(fn))
		{
			return;
		}
		
		string ct = WebUtils.GetKnownMime(fn);
		if (null != ct)
		{
			ctx.Response.ContentType = ct;
			WebUtils.SetCacheable(ctx.Response.Cache);
			ctx.Response.TransmitFile(fn);
		}
		else
		{
			string location = SiteNavigation.UnMapPath(fn);
			ctx.Response.Redirect(location);
		}
	}

	/// <summary>
	/// Returning false means ASP.NET does not reuse this instance for a later request.
	/// </summary>
	public bool IsReusable
	{
		get
		{
			return false;
		}
	}

	#endregion
}
}
