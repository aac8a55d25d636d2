/*
 * Represents a request to email someone about a product. Rows are loaded through LoadFromDataRow,
 * and the static methods call the RENBELIX_Product_Notification_* stored procedures to read, add
 * or delete requests for a product. Each call creates its own Database, and Enterprise Library
 * matches the supplied values to the procedure's parameters in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace GarneRel.RaldaRel.Common.Object {
    public class ProductNotification : ILoadFromDataRow {
        private int productId;
        private string email;
        public int ProductId {
            get {
                return productId;
            }
        }
        public string Email {
            get {
                return email;
            }
        }
        public ProductNotification() {
        }
        /// <summary>
        /// A direct cast throws InvalidCastException if either column holds DBNull. The method
        /// returns true on every row it does not throw on.
        /// </summary>
        public bool LoadFromDataRow(DataRow row) {
            this.productId = (int)row["productId"];
            this.email = (string)row["email"];
            return true;
        }
        public static List<ProductNotification> GetByProductId(int productId) {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Product_Notification_Get", productId);
            // Only the first result table is turned into records; any later tables are ignored.
            DataSet ds = database.ExecuteDataSet(dbCommand);
            return new RecordList<ProductNotification>(ds.Tables[0]);
        }
        /// <summary>
        /// The argument order, productId then email, must follow the parameter order of the stored
        /// procedure.
        /// </summary>
        public static void Add(int productId, string email) {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Product_Notification_Add", productId, email);
            database.ExecuteNonQuery(dbCommand);
        }
        /// <summary>
        /// This removes notifications by product id alone, with no email to pick out a single
        /// entry.
        /// </summary>
        public static void Delete(int productId) {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Product_Notification_Delete", productId);
            database.ExecuteNonQuery(dbCommand);
        }
    }
}
