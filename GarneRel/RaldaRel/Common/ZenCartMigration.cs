/*
 * Checks a password against a stored "hash:salt" string and loads or deletes Zen Cart user rows
 * through stored procedures. ValidatePW builds the salted input and hashes it with MD5. It then
 * hands the digest to ComparePWHash, which decodes the stored hex text one pair of characters at a
 * time with HexCharsToByte and HexCharToNumber. ZenUser fills its two fields from a DataRow, and
 * GetUser and DeleteUser each open a database from DBController and run one procedure.
 */
using System;

using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using GarneRel.RaldaRel.Common.Object;

using System.Security.Cryptography;

namespace GarneRel.RaldaRel.Common
{
    /// <summary>
    /// This class contains conveniance methods to migrate Zen cart data.
    /// </summary>
    public class ZenCartMigration
    {

        #region Helper methods

        public static bool ValidatePW(string pw, string pwHash)
        {
            // Only the first two parts are used, so any text after a second colon is ignored; a
            // string with no colon makes pwParts[1] throw IndexOutOfRangeException.
            string[] pwParts = pwHash.Split(':');
          
            string hash = pwParts[0];
            string salt = pwParts[1];

            string toHash = salt + pw;

            byte[] tohashBytes = new byte[toHash.Length];
            char[] charArray = toHash.ToCharArray();
            for (int i = 0; i < toHash.Length; ++i)
            {
                // Each char is cast to a byte, so only its low eight bits are kept.
                byte b = (byte)charArray[i];
                tohashBytes[i] = b;
            }

            MD5 argo = new MD5CryptoServiceProvider();
            byte[] result = argo.ComputeHash(tohashBytes);
         
            return ComparePWHash(result, hash);
        }

        private static bool ComparePWHash(byte[] result, string hash)
        {
            // Lowering the case first lets stored hashes with A–F pass, because HexCharToNumber
            // accepts only lowercase letters.
            hash = hash.ToLower();

            // An MD5 digest is 16 bytes, so the stored hash must be exactly 32 hex characters or
            // the check fails at once.
            if (result.Length * 2 != hash.Length) return false;

            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] != HexCharsToByte(hash[2 * i], hash[2 * i + 1])) return false;
            }

            return true;
        }

        private static byte HexCharsToByte(char high, char low)
        {

            byte h = HexCharToNumber(high);
            byte l = HexCharToNumber(low);

            // The high character counts sixteen times the low one, so '3' and 'f' give 3*16+15 =
            // 63.
            return (byte)(h * 16 + l);

        }

        private static byte HexCharToNumber(char c)
        {
            switch (c)
            {


                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'a': return 10;
                case 'b': return 11;
                case 'c': return 12;
                case 'd': return 13;
                case 'e': return 14;
                case 'f': return 15;
                default:
                    // Any character outside 0–9 and a–f throws here, so a malformed stored hash
                    // makes ValidatePW throw instead of returning false.
                    throw new ApplicationException(
                        string.Format("Wrong Hex char {0} passed. Expected 0 to f.", c));
            }
        }
        #endregion

    }


    /// <summary>
    /// This class represent Zen cart user and provides conveniance methods
    /// to manipulate user data.
    /// </summary>
    public class ZenUser : ILoadFromDataRow
    {

        private string userName;
        private string passwordHash;

        public ZenUser()
        {
        }




        #region Properties


        public string UserName
        {
            get { return userName; }
        }

        public string PasswordHash
        {
            get { return passwordHash; }
        }

        #endregion


        #region ILoadFromDataRow Members

        public bool LoadFromDataRow(DataRow row)
        {
            // Both columns are cast directly, so a DBNull value throws InvalidCastException.
            userName = (string)row["userName"];
            passwordHash = (string)row["passwordHash"];

            return true;
        }

        #endregion

        public static void DeleteUser(string userName)
        {

            Database dbController = DBController.CreateDatabase();
            Database database = dbController;
            DbCommand dbCommand = database.GetStoredProcCommand("ZEN_User_Delete", userName);

            dbController.ExecuteNonQuery(dbCommand);

        }


        public static ZenUser GetUser(string userName)
        {
            Database dbController = DBController.CreateDatabase();
            Database database = dbController;
            DbCommand dbCommand = database.GetStoredProcCommand("ZEN_User_Get", userName);

            DataSet ds = dbController.ExecuteDataSet(dbCommand);

            RecordList<ZenUser> rl = new RecordList<ZenUser>(ds.Tables[0]);

            // An empty first table means no such user, and the caller gets null; otherwise the
            // first row's user is returned.
            if (rl.Count == 0) return null;

            return rl[0];


        }
    }
}
