namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Web;
    using System.Web.Caching;

    /// <summary>
    /// Helpers shared by the business objects.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The application's cache, also outside a request.
        /// </summary>
        public static Cache Cache
        {
            get { return HttpRuntime.Cache; }
        }

        /// <summary>
        /// Gets the folder under which site templates are written when no request is running: the web
        /// application's folder when hosted, else the program's folder.
        /// </summary>
        public static string GetTemplatePath()
        {
            return HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
