/*
 * Builds URLs for images and files kept in the database. An image can be served either as a local
 * copy written under Images/<host>/ by DbImage, or through the dbimage.axd handler with its ID and
 * size in the query string. Every image method falls back to Images/noimage.gif when no ID is
 * given. Plain files go through DbFile, and the store logo is looked up by a name set in the UI
 * configuration section.
 */
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public static class FileController
    {
        public static string GetImageUrl(int? imageId)
        {
            // A width and height of 0 are passed when no size is asked for.
            return GetImageUrl(imageId, 0, 0);
        }

        public static string GetImageUrl(int? imageId, int width, int height)
        {
            // Passes noTimeStampCheck as false.
            return GetImageUrl(imageId, width, height, false);
        }

        public static string GetImageUrl(int? imageId, int width, int height, bool noTimeStampCheck)
        {
            if (!imageId.HasValue)
                return SiteNavigation.ResolveUrl("Images/noimage.gif");

            // The returned name is placed under a folder named after the current host.
            string filename = DbImage.GetFile(SiteNavigation.GetHost(), imageId.Value, width, height, noTimeStampCheck);
            return SiteNavigation.ResolveUrl("Images/" + SiteNavigation.GetHost() + "/" + filename);
        }

        public static string GetDbImageHttpHandlerUrl(int? imageId)
        {
            return GetDbImageHttpHandlerUrl(imageId, 0, 0);
        }

        public static string GetDbImageHttpHandlerUrl(int? imageId, int width, int height)
        {
            if (!imageId.HasValue)
                return SiteNavigation.ResolveUrl("Images/noimage.gif");

            string url = string.Format("dbimage.axd?id={0}", imageId.Value);
            // A width or height of zero or less is left out of the query, e.g. ID 7 with width 100
            // and height 0 gives "dbimage.axd?id=7&width=100".
            if (width > 0)
                url += string.Format("&width={0}", width);
            if (height > 0)
                url += string.Format("&height={0}", height);
            return SiteNavigation.ResolveUrl(url);
        }

        /// <summary>
        /// Same query as the host-less overload, but the result is an absolute URL for the given
        /// host.
        /// </summary>
        public static string GetDbImageHttpHandlerUrl(string host, int? imageId, int width, int height)
        {
            if (!imageId.HasValue)
                return SiteNavigation.ResolveAbsoluteUrl(host, "Images", "noimage.gif");

            string url = string.Format("dbimage.axd?id={0}", imageId.Value);
            if (width > 0)
                url += string.Format("&width={0}", width);
            if (height > 0)
                url += string.Format("&height={0}", height);
            return SiteNavigation.ResolveAbsoluteUrl(host, url);
        }

        public static string GetFileUrl(string name)
        {
            string filename = new DbFile().GetFile(SiteNavigation.GetHost(), name);
            // An empty or null result from DbFile gives a null URL; otherwise the local file path
            // is turned back into a URL.
            if (string.IsNullOrEmpty(filename))
                return null;
            else
                return SiteNavigation.UnMapPath(filename);
        }

        public static string GetStoreLogoUrl()
        {
            UIConfigurationSection section = UIConfigurationSection.GetSection();
            // Null is returned when no logo file name is configured.
            if (string.IsNullOrEmpty(section.LogoFilename))
                return null;
            else
                return GetFileUrl(section.LogoFilename);
        }
    }
}
