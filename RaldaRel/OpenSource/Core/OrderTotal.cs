/*
 * Holds one named fee line of an order, with an amount, an optional note and a sort position, and
 * stores such lines through stored procedures. Objects come either from the constructors, which
 * all chain down to the five-argument one, or from LoadFromDataRow reading a result row. The
 * static Add, Update and Delete methods take ids and values directly and change no instance.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Order Total Line Item representing various fees associated with an Order.
    /// </summary>
    [Serializable]
    public class OrderTotal : ILoadFromDataRow
    {
        private int orderTotalId;
        private int sortOrder;
        private decimal amount;
        private string name;
        private string note;

		#region Property

		/// <summary>
		/// OrderTotal Id
		/// </summary>
        public int OrderTotalId 
        { 
            get { return orderTotalId; } 
        }
		/// <summary>
		/// SortOrder
		/// </summary>
        public int SortOrder 
        {
            get { return sortOrder; }
        }
		/// <summary>
		/// Amount of Money
		/// </summary>
        public decimal Amount 
        {
            get { return amount; } 
            set { amount = value; }
        }
		/// <summary>
		/// Name of OrderTotal 
		/// </summary>
        public string Name 
        {
            get { return name; }
        }
		/// <summary>
		/// Note
		/// </summary>
        public string Note 
        {
            get { return note; }
            set { note = value; }
        }
        #endregion

		#region Constructor

        /// <summary>
        /// Leaves all fields at defaults so that LoadFromDataRow can fill them.
        /// </summary>
        public OrderTotal() { }

        /// <summary>
        /// Chains through the other constructors, so OrderTotal("Fee", 5m) ends up as (0, "Fee",
        /// 5m, null, 0): note null, sortOrder 0 and id 0.
        /// </summary>
        public OrderTotal(string name, decimal amount)
            : this(name, amount, null)
        {
        }

        public OrderTotal(string name, decimal amount, string note)
            : this(name, amount, note, 0)
        {
        }

		public OrderTotal(string name, decimal amount, string note, int sortOrder)
            : this(0, name, amount, note, sortOrder)
        {
        }

		/// <summary>
		/// The only constructor that sets the id; the shorter ones pass 0.
		/// </summary>
		public OrderTotal(int orderTotalId, string name, decimal amount, string note, int sortOrder)
        {
            this.orderTotalId = orderTotalId;
            this.name = name;
            this.amount = amount;
            this.note = note;
            this.sortOrder = sortOrder;
        }
        
        #endregion
        /// <summary>
        /// LoadFromDataRow
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            this.orderTotalId = (int)row["orderTotalId"];
            this.amount = (decimal)row["amount"];
            this.name = (string)row["name"];
            // The note is read with as, so a DBNull becomes null, while the cast columns throw on
            // DBNull.
            this.note = row["note"] as string;
            this.sortOrder = (int)row["sortOrder"];
            return true;
        }
        /// <summary>
        /// Equal
        /// </summary>
        public bool Equal(OrderTotal ot)
        {
            // Compares name, note and amount only; id and sortOrder are ignored, so two lines with
            // the same values at different positions count as equal. A null ot throws.
            return this.name == ot.Name
                && this.note == ot.Note
                && this.amount == ot.Amount;
        }

        #region Data Access

        /// <summary>
        /// Update
        /// </summary>
        public static void Update(int orderTotalId, string name, decimal amount, string note, int sortOrder)
        {
            Database d = DBController.CreateDatabase();
            // Values bind by position, so their order must match the procedure's parameter order.
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Order_Total_Update",
                orderTotalId, name, amount, note, sortOrder);
            d.ExecuteNonQuery(comm);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public static void Delete(int orderTotalId)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Order_Total_Delete",
                orderTotalId);
            d.ExecuteNonQuery(comm);
        }
        /// <summary>
        /// Add
        /// </summary>
        public static int Add(int orderId, string name, decimal amount, string note, int sortOrder)
        {
            Database d = DBController.CreateDatabase();
            DbCommand comm = d.GetStoredProcCommand("RENBELIX_Order_Total_Add",
                  orderId, name, amount, note, sortOrder);
            object o = d.ExecuteScalar(comm);
            // Convert.ToInt32 turns the scalar into the returned int; a null scalar gives 0.
            return System.Convert.ToInt32(o);
        }
        #endregion
    }
}
