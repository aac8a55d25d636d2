/*
 * Runs the installer executable under mono in a throwaway layout and checks its exit codes,
 * console output, the database it creates and the web files it rewrites. xUnit builds a new
 * instance for each test, so each test gets its own temp root and database name from the field
 * initializers. The constructor copies the install and web files into that root before the test
 * body runs. Install starts the process and keeps its stdout in Output, Count queries the new
 * database, and WebFile resolves paths under web/.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>InstRENBELIX.exe run under Mono from a deployed layout: install/ beside web/.</summary>
    public class InstallerTests
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's folders apart from every other test's.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "raldarel-install-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Eight hex characters of a GUID keep the database name short and still distinct per test.
        /// </summary>
        readonly string db = "rr_inst_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public InstallerTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(root, "install"));
            // Only the .sql scripts, the installer and the two DLLs are copied into install/;
            // other build output stays behind.
            foreach (string file in Directory.GetFiles(bin))
                if (file.EndsWith(".sql") || file.EndsWith("InstRENBELIX.exe") || file.EndsWith("RaldaRel.dll") || file.EndsWith("EnterpriseLibrary.dll"))
                    File.Copy(file, Path.Combine(root, "install", Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(root, "web"));
            // The store/web folder under the test's bin directory supplies the web files that the
            // installer rewrites.
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "store", "web")))
                File.Copy(file, Path.Combine(root, "web", Path.GetFileName(file)));
        }

        int Install(params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "install", "InstRENBELIX.exe") + "\" " + string.Join(" ", args));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                // Stderr is drained asynchronously while stdout is read to its end. Reading the
                // two one after the other can deadlock if the child process fills the stderr pipe.
                p.StandardError.ReadToEndAsync();
                Output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Callers assert on this exit code, and Output holds the stdout of the latest run.
                return p.ExitCode;
            }
        }

        string Output;

        int Count(string table)
        {
            // Connects to the database that this instance's installer run should have created, so
            // Count fails if the install never created it.
            using (var c = new SqlConnection("Data Source=127.0.0.1;Initial Catalog=" + db + ";User ID=raldarel;Password=raldarel"))
            {
                c.Open();
                return Convert.ToInt32(new SqlCommand("SELECT COUNT(*) FROM " + table, c).ExecuteScalar());
            }
        }

        string WebFile(string name)
        {
            return Path.Combine(root, "web", name);
        }

        [Fact]
        public void TooFewArgumentsPrintTheHelpAndEventLogSourceAloneSucceeds()
        {
            // Three arguments are too few, with or without /nodemo, and give exit code 1 plus the
            // usage line. /eventlogsource on its own is a complete command.
            Assert.Equal(1, Install("127.0.0.1", db, "data"));
            Assert.Contains("InstRENBELIX.exe [/nodemo]", Output);
            Assert.Equal(1, Install("/nodemo", "127.0.0.1", db, "data"));
            Assert.Equal(0, Install("/eventlogsource"));
        }

        [Fact]
        public void NoDemoInstallCreatesTheDatabaseAndKeyRewritesWebConfigAndASecondRunStopsAtTheKey()
        {
            string key = Path.Combine(root, "key");
            // The arguments are, in order: server, database, data folder, key folder, mail host
            // and sender address. The leading /nodemo skips the demo data.
            Assert.Equal(0, Install("/nodemo", "127.0.0.1", db, Path.Combine(root, "data"), key, "mail.example.com", "shop@example.com"));
            Assert.Equal(0, Count("RENBELIX_Template"));
            Assert.True(File.Exists(Path.Combine(key, "RaldarelMaster.key")));
            Assert.True(Directory.Exists(Path.Combine(root, "data", "FTData", db)));
            Assert.False(File.Exists(WebFile("RENBELIX.config")));
            string config = File.ReadAllText(WebFile("web.config"));
            Assert.Contains("protectedKeyFilename=\"" + key + "\\RaldarelMaster.key\"", config);
            Assert.Contains("Data Source=127.0.0.1;Initial Catalog=" + db + ";User ID=raldarel", config);
            Assert.Contains("host=\"mail.example.com\"", config);
            Assert.Contains("from=\"shop@example.com\"", config);
            Assert.Contains("initializeData=\"" + Path.GetFullPath(Path.Combine(root, "web")) + "/App_Data/trace.log\"", config);

            // A second run against the same database and key folder must fail and leave web.config
            // exactly as the first run wrote it.
            Assert.NotEqual(0, Install("127.0.0.1", db, Path.Combine(root, "data"), key, "other.example.com"));
            Assert.Equal(config, File.ReadAllText(WebFile("web.config")));
        }

        [Fact]
        public void DemoInstallLoadsTheDemoStoreAndItsSiteConfiguration()
        {
            Assert.Equal(0, Install("127.0.0.1", db, Path.Combine(root, "data"), Path.Combine(root, "key")));
            Assert.True(Count("RENBELIX_Template") > 0);
            Assert.Equal(File.ReadAllText(WebFile("RENBELIX.config.demo")), File.ReadAllText(WebFile("RENBELIX.config")));
            Assert.Contains("host=\"\"", File.ReadAllText(WebFile("web.config")));
        }
    }
}
