/*
 * Defines two serializable data objects that load themselves from database rows: a product
 * descriptor with a title, text and bulleted-list flag, and a credit card type with an enabled
 * flag. CreditCardType adds static stored-procedure calls to list types and update the enabled
 * flag, plus a lookup by id that reuses the list call. Each LoadFromDataRow casts columns
 * directly, so DBNull or a missing column throws instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Data = Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    [Serializable()]
    public class ProductDescriptor : ILoadFromDataRow
    {
		#region private fields
		private int descriptorId;
		private int sortOrder;
		private string title;
		private string descriptor;
		private bool isBulletedList;
		#endregion

		#region public properties
		public int DescriptorId
		{
			get { return descriptorId; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}


		public string Descriptor
		{
			get { return descriptor; }
			set { descriptor = value; }
		}

		public bool IsBulletedList
		{
			get { return isBulletedList; }
			set { isBulletedList = value; }
		}

		public int SortOrder
		{
			get { return sortOrder; }
		}
		#endregion

		#region constructors
		public ProductDescriptor()
		{ }

		/// <summary>
		/// Builds a descriptor that has not come from a row, so DescriptorId and SortOrder stay 0
		/// and have no setters to change them.
		/// </summary>
		public ProductDescriptor(string title,
			string descriptor, bool isBulletedList)
		{
			this.title = title;
			this.descriptor = descriptor;
			this.isBulletedList = isBulletedList;			
		}

		#endregion
       
        #region ILoadFromDataRow Members

        /// <summary>
        /// DescriptorId and SortOrder can only be set here; the other three fields are also
        /// writable through their properties.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
			descriptorId = (int)row["descriptorId"];
			title = (string)row["title"];
			descriptor = (string)row["descriptor"];
			isBulletedList = (bool)row["isBulletedList"];
			sortOrder = (int)row["sortOrder"];
            return true;
        }

        #endregion
    }

    /// <summary>
	/// Summary description for CreditCardType.
	/// </summary>
	[Serializable()]
	public class CreditCardType : ILoadFromDataRow
	{
        #region private fields
        private int     creditCardTypeId;
        private string  type;
        private string  shortType;
        private bool    enabled;
        #endregion
        #region public properties
        /// <summary>
        /// gets the CreditCardTypeId
        /// </summary>
        public int CreditCardTypeId
        {
            get { return creditCardTypeId; }
        }

        /// <summary>
        /// gets the Type
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// gets the ShortType
        /// </summary>
        public string ShortType
        {
            get { return shortType; }
        }

        /// <summary>
        /// gets the Enabled
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
        }
        #endregion

        #region Constructors
        public CreditCardType()
        {}
        #endregion

        #region ILoadFromDataRow Members
        /// <summary>
        /// Each column is looked up by name, so the procedure's result set must use exactly these
        /// column names.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            creditCardTypeId = (int)row["creditCardTypeId"];
            type = (string)row["type"];
            shortType = (string) row["shortType"];
            enabled = (bool)row["enabled"];
            return true;
        }
        #endregion
        
        #region data access methods
        public static List<CreditCardType> GetAll()
        {
            // The parameterless overload passes true, so it returns only enabled types.
            return GetAll(true);
        }

        public static List<CreditCardType> GetAll(bool enabledOnly)
        {
            Data.Database db = DBController.CreateDatabase();
            // enabledOnly is passed positionally as the procedure's parameter value.
            DataSet ds = db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_CreditCard_Type_GetAll", enabledOnly));
            return new RecordList<CreditCardType>(ds.Tables[0]);
        }

        /// <summary>
        /// returns CreditCardType object
        /// </summary>
        /// <param name="creditCardTypeId"></param>
        public static CreditCardType Get(int creditCardTypeId)
        {
            // Scans the enabled-only list, so a disabled or unknown id returns null; each call
            // runs the stored procedure again, e.g. Get(3) for a disabled type 3 returns null even
            // though that type exists.
            foreach (CreditCardType cct in GetAll())
                if (cct.creditCardTypeId == creditCardTypeId)
                    return cct;

            return null;
        }

        /// <summary>
        /// Updates the CreditCardType
        /// </summary>
        /// <param name="creditCardTypeId"></param>
        /// <param name="enabled"></param>
        public static void Update(int creditCardTypeId, bool enabled)
        {
            Data.Database db = DBController.CreateDatabase();
            // Arguments are matched to the procedure's parameters by position, so creditCardTypeId
            // must come before enabled.
            db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_CreditCard_Type_Update",
                creditCardTypeId, enabled));
        }
        #endregion
	}
}
