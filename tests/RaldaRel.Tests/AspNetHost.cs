using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

// The tests share one database and one web application, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RaldaRel.Tests
{
    /// <summary>
    /// Runs requests through ASP.NET in its own application domain, over a web folder made from the
    /// given files, with the program's assemblies in bin/.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        static AspNetHost web;

        /// <summary>
        /// The store's web folder (web/) as the installer leaves it on this machine: its web.config pointed at the test
        /// database, a key file and this folder; the demo store's RENBELIX.config.
        /// </summary>
        public static AspNetHost Web
        {
            get { return web ?? (web = Store(siteConfig => siteConfig)); }
        }

        /// <summary>The store's web folder as above, with its RENBELIX.config changed.</summary>
        public static AspNetHost Store(Func<string, string> editSiteConfig)
        {
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store", "web");
            string config = File.ReadAllText(Path.Combine(store, "web.config"))
                .Replace("Data Source=localhost;Initial Catalog=raldarel.public;", "Data Source=127.0.0.1;Initial Catalog=raldarel_test;")
                .Replace("protectedKeyFilename=\"RaldarelMaster.key\"", "protectedKeyFilename=\"%KeyFile%\"");
            return Create(config, "RENBELIX.config", editSiteConfig(File.ReadAllText(Path.Combine(store, "RENBELIX.config.demo"))),
                "App_Themes/Default/Theme.xml", File.ReadAllText(Path.Combine(store, "App_Themes", "Default", "Theme.xml")));
        }

        public static AspNetHost Create(string webConfig, params string[] pathAndContent)
        {
            string dir = Path.Combine(Path.GetTempPath(), "raldarel-web-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(dir, "bin");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(Path.Combine(dir, "App_Data"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(dir, "web.config"), webConfig.Replace("%KeyFile%", CreateKeyFile(dir)).Replace("%InstallPath%", dir));
            for (int i = 0; i < pathAndContent.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, pathAndContent[i])));
                File.WriteAllText(Path.Combine(dir, pathAndContent[i]), pathAndContent[i + 1]);
            }
            return (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", dir);
        }

        static string keyFile;

        /// <summary>Writes a key file as the installer does, one for every host, as they share the database's encrypted cards.</summary>
        static string CreateKeyFile(string dir)
        {
            if (keyFile != null)
                return keyFile;
            string file = keyFile = Path.Combine(dir, "RaldarelMaster.key");
            using (var rijndael = System.Security.Cryptography.Rijndael.Create())
            using (var stream = File.Create(file))
                new Microsoft.Practices.EnterpriseLibrary.Security.Cryptography.KeyReaderWriter().Write(stream,
                    Microsoft.Practices.EnterpriseLibrary.Security.Cryptography.ProtectedKey.CreateFromEncryptedKey(
                        System.Security.Cryptography.ProtectedData.Protect(rijndael.Key, null, System.Security.Cryptography.DataProtectionScope.LocalMachine),
                        System.Security.Cryptography.DataProtectionScope.LocalMachine));
            return file;
        }

        /// <summary>Runs code inside a request of the web application (GET page?query from 127.0.0.1).</summary>
        public void RunInRequest(string page, string query, Action action)
        {
            Execute(new HttpContext(new PageRequest(page, query)), action);
        }

        /// <summary>A request of a page in a folder of the application ("Store/Category/A.aspx").</summary>
        class PageRequest : SimpleWorkerRequest
        {
            readonly string path, query;

            public PageRequest(string page, string query) : base(page, query, new StringWriter())
            {
                path = "/" + page;
                this.query = query;
            }

            public override string GetUriPath() { return path; }
            public override string GetFilePath() { return path; }
            public override string GetPathInfo() { return string.Empty; }
            public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }
        }

        /// <summary>A response: status, headers and body.</summary>
        [Serializable]
        public class Response
        {
            public int Status;
            public System.Collections.Generic.Dictionary<string, string> Headers = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body;
            public string Text { get { return System.Text.Encoding.UTF8.GetString(Body); } }
        }

        /// <summary>Runs a GET of page?query.</summary>
        public Response Get(string page, string query)
        {
            var request = new Request(page, query);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(30000);
            request.Response.Body = request.Body.ToArray();
            return request.Response;
        }

        public string Get(string page, string query, out int status)
        {
            Response response = Get(page, query);
            status = response.Status;
            return response.Text;
        }

        /// <summary>Runs code in the web application's domain, outside a request; a failure comes back with its whole text.</summary>
        public void Run(Action action)
        {
            Execute(null, action);
        }

        /// <summary>Runs code in the web application's domain, outside a request, and gives back its value.</summary>
        public T Run<T>(Func<T> func)
        {
            T value = default(T);
            Execute(null, () => value = func());
            return value;
        }

        static void Execute(HttpContext context, Action action)
        {
            HttpContext.Current = context;
            try
            {
                action();
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>Runs code with the current thread in another culture, such as a server's whose decimal separator is a comma.</summary>
        public static T InCulture<T>(string culture, Func<T> func)
        {
            System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            try
            {
                return func();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        class Request : SimpleWorkerRequest
        {
            public readonly Response Response = new Response();
            public readonly MemoryStream Body = new MemoryStream();
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

            public Request(string page, string query) : base(page, query, new StringWriter()) { }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Response.Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                Response.Headers[GetKnownResponseHeaderName(index)] = value;
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Response.Headers[name] = value;
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                Body.Write(data, 0, length);
            }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                byte[] data = File.ReadAllBytes(filename);
                Body.Write(data, (int)offset, (int)(length < 0 ? data.Length - offset : length));
            }

            public override void EndOfRequest()
            {
                Done.Set();
            }
        }
    }
}
