/*
 * Saves and loads a user's payment cards through stored procedures, encrypting each card number
 * with a symmetric provider before it is sent and decrypting it when a row is loaded. The static
 * Get overloads fill in the current user and host, run a query, name its two result tables and
 * relate them with SetCreditCardQueryDBRelations, then build cards from the first table.
 * LoadFromDataRow depends on that relation to attach the card type. CleanUp rewrites the cards the
 * database lists so they keep only a masked number. Instances expose getters only, so a card
 * cannot be changed after it is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Security.Cryptography;

namespace RaldaRel.OpenSource.Core
{
    [Serializable]
    public class CreditCard : ILoadFromDataRow
    {
        /// <summary>
        /// Stays 0 for cards built with the public constructor; only LoadFromDataRow sets it from
        /// the database.
        /// </summary>
        private int creditCardId = 0;
        private string cardNumber;
        private string encryptedCardNumber;
        private string cardholderName;
        private string cvv2;
        private string phone;
        private string expireYear;
        private string expireMonth;
        private CreditCardType creditCardType;

        public int CreditCardId
        {
            get { return creditCardId; }
        }
        public string CardNumber
        {
            get { return cardNumber; }
        }
        public string EncryptedCardNumber
        {
            get { return encryptedCardNumber; }
        }
        public string CardholderName
        {
            get { return cardholderName; }
        }
        public string CVV2
        {
            get { return cvv2; }
        }
        public string Phone
        {
            get { return phone; }
        }
        public string ExpireYear
        {
            get { return expireYear; }
        }
        public string ExpireMonth
        {
            get { return expireMonth; }
        }
        public string MaskedCardNumber
        {
            get { return GetMaskedCardNumber(cardNumber); }
        }
        public CreditCardType CreditCardType
        {
            get { return creditCardType; }
        }

        /// <summary>
        /// Leaves every field at its default so LoadFromDataRow can fill them from a row.
        /// </summary>
        public CreditCard()
        {
        }

        public CreditCard(
            int creditCardTypeId,
            string cardNumber,
            string cardholderName,
            string expireYear,
            string expireMonth,
            string cvv2,
            string phone
            )
        {
            this.cardNumber = cardNumber;
            // Both the plain and the encrypted number are kept, so callers can read CardNumber and
            // EncryptedCardNumber without another round of encryption.
            encryptedCardNumber = Cryptographer.EncryptSymmetric("RijndaelManaged", cardNumber);
            this.cardholderName = cardholderName;
            this.expireYear = expireYear;
            this.expireMonth = expireMonth;
            this.cvv2 = cvv2;
            this.phone = phone;
            // The type is fetched by its ID here, whereas LoadFromDataRow takes it from a related
            // row.
            this.creditCardType = CreditCardType.Get(creditCardTypeId);
        }

        #region ILoadFromDataRow Members

        public bool LoadFromDataRow(DataRow row)
        {
            // Direct casts mean a DBNull in any of these columns throws InvalidCastException
            // instead of yielding null.
            this.creditCardId = (int)row["creditCardId"];
            encryptedCardNumber = (string)row["cardNumber"];
            // The stored column holds ciphertext, so the plain number is recovered with the same
            // provider name that Add and Update encrypt with.
            cardNumber = Cryptographer.DecryptSymmetric("RijndaelManaged", encryptedCardNumber);
            cardholderName = (string)row["cardholderName"];
            expireYear = (string)row["expireYear"];
            expireMonth = (string)row["expireMonth"];
            cvv2 = (string)row["cvv2"];
            phone = (string)row["phone"];
            // The relation exists only if SetCreditCardQueryDBRelations ran on this DataSet;
            // without it loading stops with an exception rather than leaving the type null.
            if (row.Table.DataSet.Relations.Contains("creditcard_creditcardtype"))
            {
                // The card type is taken from the first parent row matched through
                // creditCardTypeId.
                creditCardType = new RecordList<CreditCardType>(row.GetParentRows("creditcard_creditcardtype"))[0];
            }
            else
            {
                throw new ApplicationException("CreditCardType data is expected when loading CreditCard.");
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Keeps the last four characters behind four asterisks, e.g. "4111111111111111" gives
        /// "****1111". A number shorter than four characters throws ArgumentOutOfRangeException,
        /// and null throws NullReferenceException.
        /// </summary>
        public static string GetMaskedCardNumber(string cardNumber)
        {
            return string.Format("****{0}", cardNumber.Substring(cardNumber.Length - 4));
        }

        /// <summary>
        /// Lists the cards of the signed-in user on the current host.
        /// </summary>
        public static List<CreditCard> Get()
        {
            return Get(Utils.GetUserName());
        }

        public static List<CreditCard> Get(string userName)
        {
            return Get(SiteNavigation.GetHost(), userName);
        }

        public static List<CreditCard> Get(string host, string userName)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_CreditCard_Get", userName);
            DataSet ds = db.ExecuteDataSet(cmd);
            // The relation must be added before the list is built, because loading each card reads
            // the type through it.
            SetCreditCardQueryDBRelations(ds);
            return new RecordList<CreditCard>(ds.Tables[0]);
        }

        public static CreditCard Get(int creditCardId)
        {
            return Get(SiteNavigation.GetHost(), creditCardId);
        }

        public static CreditCard Get(string host, int creditCardId)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_CreditCard_GetById", creditCardId);
            DataSet ds = db.ExecuteDataSet(cmd);
            SetCreditCardQueryDBRelations(ds);
            RecordList<CreditCard> list = new RecordList<CreditCard>(ds.Tables[0]);
            // Only the first row is returned.
            return list[0];
        }

        /// <summary>
        /// Names the table at startTableIndex "CreditCard" and the next one "CreditCardType", then
        /// relates them on creditCardTypeId with the type as parent. Returns the index just past
        /// these two tables (start 0 returns 2), so a caller whose query returns more result sets
        /// can go on naming from there. Running it twice on one DataSet throws, because the
        /// relation name is already taken.
        /// </summary>
        public static int SetCreditCardQueryDBRelations(DataSet ds, int startTableIndex)
        {
            int i = startTableIndex;
            ds.Tables[i++].TableName = "CreditCard";
            ds.Tables[i++].TableName = "CreditCardType";
            ds.Relations.Add(
                "creditcard_creditcardtype",
                ds.Tables["CreditCardType"].Columns["creditCardTypeId"],
                ds.Tables["CreditCard"].Columns["creditCardTypeId"]
                );
            return i;
        }

        private static void SetCreditCardQueryDBRelations(DataSet ds)
        {
            SetCreditCardQueryDBRelations(ds, 0);
        }

        /// <summary>
        /// Encrypts the number and adds the card for the given user. The procedure's scalar result
        /// is parsed as an int and returned; a null result throws NullReferenceException.
        /// </summary>
        public static int Add(
            string host,
            string userName,
            int creditCardTypeId,
            string cardNumber,
            string cardholderName,
            string expireYear,
            string expireMonth,
            string cvv2,
            string phone
            )
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand(
                "RENBELIX_CreditCard_Add",
                userName,
                creditCardTypeId,
                Cryptographer.EncryptSymmetric("RijndaelManaged", cardNumber),
                cardholderName,
                expireYear,
                expireMonth,
                string.Empty, // the card code is never stored
                phone
                );
            object obj = db.ExecuteScalar(cmd);
            return int.Parse(obj.ToString());
        }

        /// <summary>
        /// Uses the current host.
        /// </summary>
        public static int Add(
            string userName,
            int creditCardTypeId,
            string cardNumber,
            string cardholderName,
            string expireYear,
            string expireMonth,
            string cvv2,
            string phone
            )
        {
            return Add(SiteNavigation.GetHost(), userName, creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone);
        }

        /// <summary>
        /// Uses the signed-in user on the current host.
        /// </summary>
        public static int Add(
            int creditCardTypeId,
            string cardNumber,
            string cardholderName,
            string expireYear,
            string expireMonth,
            string cvv2,
            string phone
            )
        {
            return Add(Utils.GetUserName(), creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone);
        }

        public static void Update(
            int creditCardId, 
            int creditCardTypeId,
            string cardNumber, 
            string cardholderName, 
            string expireYear, 
            string expireMonth, 
            string cvv2, 
            string phone
            )
        {
            // Passes isDefault as false.
            Update(creditCardId, creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone, false);
        }

        public static void Update(
            int creditCardId, 
            int creditCardTypeId,
            string cardNumber, 
            string cardholderName, 
            string expireYear, 
            string expireMonth, 
            string cvv2, 
            string phone, 
            bool isDefault
            )
        {
            // Uses the current host and passes isCleanedUp as false.
            Update(SiteNavigation.GetHost(), creditCardId, creditCardTypeId, cardNumber, cardholderName, expireYear, expireMonth, cvv2, phone, isDefault, false);
        }

        /// <summary>
        /// Whatever cardNumber is passed gets encrypted and stored, so CleanUp can hand in a masked
        /// number to replace the real one.
        /// </summary>
        public static void Update(
            string host,
            int creditCardId,
            int creditCardTypeId,
            string cardNumber,
            string cardholderName,
            string expireYear,
            string expireMonth,
            string cvv2,
            string phone,
            bool isDefault,
            bool isCleanedUp
            )
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand(
                "RENBELIX_CreditCard_Update",
                creditCardId,
                creditCardTypeId,
                Cryptographer.EncryptSymmetric("RijndaelManaged", cardNumber),
                cardholderName,
                expireYear,
                expireMonth,
                string.Empty, // the card code is never stored
                phone,
                isDefault,
                isCleanedUp
                );
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Takes the IDs from the first table of the clean-up query and handles each card one by
        /// one, costing one read and one write per card.
        /// </summary>
        public static void CleanUp(string host)
        {
            Database db = DBController.CreateDatabase(host);
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_CreditCard_GetForCleanUp");
            DataSet ds = db.ExecuteDataSet(cmd);
            int id;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                id = (int)row["creditCardId"];
                CleanUp(host, id);
            }
        }

        private static void CleanUp(string host, int creditCardId)
        {
            // Loading the card needs its type, so a card whose type row is missing stops the whole
            // loop with an exception.
            CreditCard card = Get(host, creditCardId);
            // The masked number is stored encrypted in place of the real one, e.g. "****1111";
            // loading it again decrypts to "****1111", whose own mask is unchanged, so repeating
            // the clean-up is harmless to the number. isDefault goes in as false and isCleanedUp
            // as true.
            Update(host, creditCardId, card.CreditCardType.CreditCardTypeId, card.MaskedCardNumber, card.CardholderName, card.ExpireYear, card.ExpireMonth, "000", card.Phone, false, true);
        }

        public static void Delete(int creditCardId)
        {
            // Unlike the other members, this uses the parameterless CreateDatabase overload.
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_CreditCard_Delete", creditCardId);
            db.ExecuteNonQuery(cmd);
        }
    }
}
