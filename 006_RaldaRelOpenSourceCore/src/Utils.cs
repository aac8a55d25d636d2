namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.IO;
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

        /// <summary>
        /// Gets the folder of the running program (the installer's folder, or the web application's bin).
        /// </summary>
        public static string GetInstallPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Creates a folder and its parents when missing.
        /// </summary>
        public static void EnsurePathExist(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
    }
}
