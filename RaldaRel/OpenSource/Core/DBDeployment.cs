/*
 * Creates or drops a database by running sqlcmd with the install folder's CreateDB.sql or
 * DeleteDB.sql script. It uses Windows authentication (-E) and passes the names as sqlcmd
 * scripting variables.
 */
using System;

namespace RaldaRel.OpenSource.Core
{
    public class DBDeployment
    {
        public static void CreateRENBELIXDatabase(string server, string dbName, string path)
        {
            CreateRENBELIXDatabase(server, dbName, path, false);
        }

        /// <summary>
        /// Creates the database; with showOutput, sqlcmd's messages go to this program's console.
        /// </summary>
        public static void CreateRENBELIXDatabase(string server, string dbName, string path, bool showOutput)
        {
            // Every value is wrapped in double quotes in the argument string, so quote characters
            // are stripped first; the database name also loses ' [ and ], e.g. "[Shop]" becomes
            // Shop.
            server = RemoveChars(server, "\"");
            dbName = RemoveChars(dbName, "\"'[]");
            path = RemoveChars(path, "\"");
            // With path C:\Data and name Shop, the files become C:\Data\Shop.mdf and
            // C:\Data\Shop_log.ldf; -b makes sqlcmd abort and return an error code when the script
            // fails.
            string argsFormat = "-E -S \"{0}\" -v DatabaseName=\"{1}\" PrimaryFilePhysicalName=\"{2}\\{1}.mdf\" PrimaryLogFilePhysicalName=\"{2}\\{1}_log.ldf\" DBDataPath=\"{2}\" -i \"" + Utils.GetInstallPath() + "\\CreateDB.sql\" -b";
            // The full-text folder is created before sqlcmd runs, e.g. C:\Data\FTData\Shop.
            string dataPath = String.Format(@"{0}\FTData\{1}", path, dbName);
            Utils.EnsurePathExist(dataPath);

            RunCmd runCmd = new RunCmd(showOutput);
            runCmd.RunProcess("sqlcmd", String.Format(argsFormat, server,dbName,path));
        }

        public static void DeleteDatabase(string server,string dbName)
        {
            server = RemoveChars(server, "\"");
            dbName = RemoveChars(dbName, "\"'[]");
            string argsFormat = "-E -S \"{0}\" -v DatabaseName=\"{1}\" -i \"" + Utils.GetInstallPath() + "\\DeleteDB.sql\"";
            RunCmd runCmd = new RunCmd();
            runCmd.RunProcess("sqlcmd", String.Format(argsFormat, server, dbName));
        }

        /// <summary>
        /// Returns null unchanged; otherwise removes every occurrence of each listed character.
        /// </summary>
        private static string RemoveChars(string value, string chars)
        {
            if (value == null)
                return value;
            foreach (char c in chars)
                value = value.Replace(c.ToString(), String.Empty);
            return value;
        }
    }
}
