/*
 * Installs the application from the command line. It creates the database and optional demo data,
 * writes a machine-protected encryption key file, rewrites web.config with the chosen values, and
 * registers an event log source. Main turns positional arguments into instance fields through the
 * constructor and the two setters, then Install runs the steps in a fixed order. UpdateConfig
 * depends on the key file path set in the constructor. An email server or system address that is
 * not supplied stays null and is written to the config as empty quotes. A lone /eventlogsource
 * argument only registers the source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Practices.EnterpriseLibrary.Security.Cryptography;
using RaldaRel.OpenSource.Core;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace InstRENBELIX 
{    
    class InstRENBELIX
    {
        const string hostname = "raldarel";
        string server;
        string dbname;
        string path;
        string keypath;
        string keyfile;
        string configfile;
        /// <summary>
        /// True when CreateDemoStore.sql sits in the install folder, unless /nodemo is passed.
        /// </summary>
        bool demo;
        string emailServer;
        string EmailServer
        {
            set
            {
                emailServer = value;
            }
        }
        string systemEmail;
        string SystemEmail
        {
            set
            {
                systemEmail = value;
            }
        }

        /// <summary>
        /// Initializes the specified server.
        /// </summary>
        /// <param name="demo">Whether to install demo data.</param>
        /// <param name="server">The server.</param>
        /// <param name="dbname">The dbname.</param>
        /// <param name="path">The path.</param>
        /// <param name="keypath">The encryption key path.</param>
        private InstRENBELIX(bool demo, string server, string dbname, string path, string keypath)
        {
            this.demo = demo;
            this.server = server;
            this.dbname = dbname;
            this.path = path;
            this.keypath = keypath;
            // Created up front so CreateKey can open its file stream in this folder.
            if(!Directory.Exists(keypath))
                Directory.CreateDirectory(keypath);
            // Plain concatenation, so "c:\key" gives "c:\key\RaldarelMaster.key".
            keyfile = keypath + "\\RaldarelMaster.key";
            configfile = Utils.GetInstallPath() + @"\..\web\web.config";

        }

        /// <summary>
        /// Defines the entry point of the application.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0].Equals("/eventlogsource", StringComparison.OrdinalIgnoreCase))
            {
                CreateEventLogSource();
                return 0;
            }
           
            if (args.Length < 4)
            {
                PrintHelp();
                return 1;
            }

            InstRENBELIX instRENBELIX;
            bool demo = File.Exists(Utils.GetInstallPath() + @"\CreateDemoStore.sql");
            int offset = 0;
            // /nodemo is recognised only as the first argument.
            if (args[offset].Equals("/nodemo", StringComparison.OrdinalIgnoreCase))
            {
                demo = false;
                offset++;
            }
            // Checked again after the shift, so "/nodemo a b c" passes the first check but fails
            // here with only three positional values.
            if (args.Length < offset + 4)
            {
                PrintHelp();
                return 1;
            }
            // C# evaluates arguments left to right, so these take offset, offset+1, offset+2 and
            // offset+3. Afterwards offset points at the last required argument, index 3 or 4.
            instRENBELIX = new InstRENBELIX(demo, args[offset], args[++offset], args[++offset], args[++offset]);

            // Without /nodemo, offset is 3, so a fifth argument (index 4) becomes the email
            // server. The system address can only follow it and cannot be given alone.
            if (args.Length > offset + 1)
                instRENBELIX.EmailServer = args[++offset];
            if (args.Length > offset + 1)
                instRENBELIX.SystemEmail = args[++offset];
            instRENBELIX.Install();
            return 0;
        }

        /// <summary>
        /// Installs RaldaRel.
        /// </summary>
        private void Install()
        {
            CreateDB();
            CreateKey();
            UpdateConfig();
            CreateEventLogSource();
        }

        /// <summary>
        /// Creates the DB.
        /// </summary>
        private void CreateDB()
        {
            Console.Write("Creating database {0}.{1} at {2} ...", server, dbname, path);
            DBDeployment.CreateRENBELIXDatabase(server, dbname, path, true);
            Console.WriteLine("done");
            if (demo)
            {
                // Double quotes are stripped from server and database names so they cannot break
                // the quoting of the sqlcmd arguments. -E uses a trusted connection and -b makes
                // sqlcmd stop on a script error.
                string cmdline = string.Format(@"-E -S ""{0}"" -d ""{1}"" -i """ + Utils.GetInstallPath() + @"\CreateDemoStore.sql"" -b", server.Replace("\"", ""), dbname.Replace("\"", ""));
                Console.Write("Creating demo data ...");
                RunCmd rcmd = new RunCmd(true);
                rcmd.RunProcess("sqlcmd", cmdline);
                // Demo settings overwrite RENBELIX.config only when demo data is loaded, keeping the
                // two in step.
                File.Copy(Utils.GetInstallPath() + @"\..\web\RENBELIX.config.demo", Utils.GetInstallPath() + @"\..\web\RENBELIX.config", true);
                Console.WriteLine("done");
            }
        }

        private void CreateKey()
        {
            Console.Write("Creating encryption key file {0} ...", keyfile);
            // Generates a random symmetric key and encrypts it with DPAPI at machine scope. Any
            // account on this machine can unprotect it, but other machines cannot.
            RijndaelManaged rm = (RijndaelManaged)Rijndael.Create();
            rm.GenerateKey();
            byte[] protectedKeyMaterial = ProtectedData.Protect(rm.Key, null, DataProtectionScope.LocalMachine);
            ProtectedKey protectedKey = ProtectedKey.CreateFromEncryptedKey(protectedKeyMaterial, DataProtectionScope.LocalMachine);
            KeyReaderWriter keyWriter = new KeyReaderWriter();
            // CreateNew throws if the key file already exists, so rerunning with the same key path
            // stops here instead of replacing the key.
            using (FileStream fs = new FileStream(keyfile, FileMode.CreateNew))
                keyWriter.Write(fs, protectedKey);
            Console.WriteLine("done");
        }

        private void UpdateConfig()
        {
            Console.Write("Updating {0} ...", configfile);
            string config = File.ReadAllText(configfile);
            Dictionary<string, string> replaceSetting = new Dictionary<string, string>();
            // Each key is a regex pattern matched case-insensitively. This first pattern replaces
            // whatever protectedKeyFilename value the config already holds.
            replaceSetting.Add("protectedKeyFilename=\"[^\"]+\"", string.Format("protectedKeyFilename=\"{0}\"", keyfile));
            // Only a quoted "localhost" matches. The unquoted "Data Source=localhost;" in the
            // connection string is left for the pattern below.
            replaceSetting.Add("\"localhost\"", string.Format("\"{0}\"", emailServer));
            replaceSetting.Add("\"system@nobody.com\"", string.Format("\"{0}\"", systemEmail));
            replaceSetting.Add("connectionString=\"Data Source=localhost;Initial Catalog=raldarel.public;", string.Format("connectionString=\"Data Source={0};Initial Catalog={1};", server, dbname));
            // Turns the config folder into an absolute path, e.g. "C:\app\bin\..\web\web.config"
            // becomes "C:\app\web".
            replaceSetting.Add("%InstallPath%", Path.GetFullPath(Path.GetDirectoryName(configfile)));
            foreach (string regex in replaceSetting.Keys)
                config = Regex.Replace(config, regex, replaceSetting[regex], RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // The whole file is rewritten at once, after all replacements have been applied in
            // memory.
            File.WriteAllText(configfile, config);
            Console.WriteLine("done");
        }

        /// <summary>
        /// Static so Main can call it for /eventlogsource without constructing an installer.
        /// </summary>
        private static void CreateEventLogSource()
        {
            string source = "RaldaRel";
            // Checked first because creating a source that already exists throws. The source is
            // registered in its own log of the same name.
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, "RaldaRel");
        }

        #region Help message
        /// <summary>
        /// Prints the help.
        /// </summary>
        private static void PrintHelp()
        {
            Console.WriteLine(@"InstRENBELIX.exe [/nodemo] <database server name> <database name> <database data file path> <encryption key path> [<smtp email server>] [<system email address>]");
            Console.WriteLine(@"[/nodemo]                   Don't install demo data. Optinal parameter and default to install demo data.");
            Console.WriteLine(@"<database server name>      The instance name of your database server. Use '.\SQLExpress' for SQL Express");
            Console.WriteLine(@"<database name>             The database name for RaldaRel.");
            Console.WriteLine(@"<database data file path>   Where you want database data files to be placed. Use a directory outside web direcotry.");
            Console.WriteLine(@"<encryption key path>       Where you want the encryption key file to be placed. Use a directory outside web direcotry.");
            Console.WriteLine(@"[<smtp server>]             Specify smpt server name if you want RaldaRel to send emails. Optinal parameter");
            Console.WriteLine(@"[<system email address>]    The system email address that gets all the exception emails. Optinal parameter");
            Console.WriteLine("\n\nExample:");
            // The example omits /nodemo, so demo data is loaded whenever the demo script is
            // present.
            Console.WriteLine(@"InstRENBELIX.exe .\SQLExpress raldarel c:\dbdata c:\key mail.yourserver.com system@yourdomain.com");
        }
        #endregion

    }
}
