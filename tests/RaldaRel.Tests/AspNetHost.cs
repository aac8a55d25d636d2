using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace RaldaRel.Tests
{
    /// <summary>
    /// Runs requests through ASP.NET in its own application domain, over a web folder made from the
    /// given files, with the program's assemblies in bin/.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        static AspNetHost web;

        /// <summary>The test web application, configured by the tests' web.config.</summary>
        public static AspNetHost Web
        {
            get
            {
                if (web == null)
                {
                    string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store", "web");
                    web = Create(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.config")),
                        "RENBELIX.config", File.ReadAllText(Path.Combine(store, "RENBELIX.config.demo")));
                }
                return web;
            }
        }

        public static AspNetHost Create(string webConfig, params string[] pathAndContent)
        {
            string dir = Path.Combine(Path.GetTempPath(), "raldarel-web-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(dir, "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(dir, "web.config"), webConfig.Replace("%KeyFile%", CreateKeyFile(dir)));
            for (int i = 0; i < pathAndContent.Length; i += 2)
                File.WriteAllText(Path.Combine(dir, pathAndContent[i]), pathAndContent[i + 1]);
            return (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", dir);
        }

        /// <summary>Writes a key file as the installer does.</summary>
        static string CreateKeyFile(string dir)
        {
            string file = Path.Combine(dir, "RaldarelMaster.key");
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
            Execute(new HttpContext(new SimpleWorkerRequest(page, query, new StringWriter())), action);
        }

        /// <summary>Runs a GET of page?query and returns the status and the body.</summary>
        public string Get(string page, string query, out int status)
        {
            var output = new StringWriter();
            var request = new Request(page, query, output);
            HttpRuntime.ProcessRequest(request);
            status = request.Status;
            return output.ToString();
        }

        /// <summary>Runs code in the web application's domain, outside a request; a failure comes back with its whole text.</summary>
        public void Run(Action action)
        {
            Execute(null, action);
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

        public override object InitializeLifetimeService()
        {
            return null;
        }

        class Request : SimpleWorkerRequest
        {
            public int Status;
            public Request(string page, string query, TextWriter output) : base(page, query, output) { }
            public override void SendStatus(int statusCode, string statusDescription)
            {
                Status = statusCode;
                base.SendStatus(statusCode, statusDescription);
            }
        }
    }
}
