/*
 * Represents one line of an order, filled either from constructor arguments or from a DataRow
 * through LoadFromDataRow, and exposes read-only views of it. Both loading paths parse the
 * attribute text, stored as comma-separated name:value pairs, with GetAttributesFromString.
 * LoadFromDataRow also attaches shipment tracking when the row's DataSet carries the
 * orderitem_shiptracking relation. Static methods run stored procedures that update, delete,
 * restock or add order items, while UpdateCustomerField writes the custom field for this
 * instance's id against a chosen host's database.
 */
namespace GarneRel.RaldaRel.Common.Object
{
    using System;
    using System.Web;
    using System.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
    using Microsoft.Practices.EnterpriseLibrary.Logging;

    /// <summary>
    /// Class for OrderItem Instance
    /// </summary>
    public class OrderItem : ILoadFromDataRow
    {
        private int orderItemId = 0;
        private int productId = 0;
        private int quantity;
        private int productTypeId;
        /// <summary>
        /// Null when the item has no image; LoadFromDataRow turns a DBNull column into null through
        /// DBHelper.ToNullableInt.
        /// </summary>
        private int? imageId;
        private string sku;
        private string productName;
        private string shipEstimate;
        private string customField;
        private int? userId = null;

        /// <summary>
        /// Raw attribute text, kept beside the list parsed from it; that list is null when the text
        /// is null or empty.
        /// </summary>
        private string attributesString;
        private string attributeValueIds;
        private List<KeyValuePair<string, string>> attributes = null;

        private decimal price;
        private decimal originalPrice;

        /// <summary>
        /// Set only by LoadFromDataRow when the DataSet has the tracking relation and a parent row
        /// exists; otherwise it stays null.
        /// </summary>
        private ShipTracking shipTracking = null;

        public int OrderItemId
        {
            get { return orderItemId; }
        }

        public int ProductId
        {
            get { return productId; }
        }

        public int? ImageId
        {
            get { return imageId; }
        }

        public int Quantity
        {
            get { return quantity; }
        }

        public string SKU
        {
            get { return sku; }
        }

        public string ProductName
        {
            get { return productName; }
        }

        /// <summary>
        /// Casts the stored integer to the enum; the parameterized constructor does not set it, so
        /// such items hold 0 cast to ProductTypeEnum.
        /// </summary>
        public ProductTypeEnum ProductType
        {
            get { return (ProductTypeEnum)this.productTypeId; }
        }

        public List<KeyValuePair<string, string>> Attributes
        {
            get { return this.attributes; }
        }

        public string AttributesString
        {
            get { return this.attributesString; }
        }

        public string AttributeValueIds
        {
            get { return this.attributeValueIds; }
        }

        public ShipTracking ShipTracking
        {
            get { return shipTracking; }
        }

        public string ShipEstimate
        {
            get { return shipEstimate; }
        }

        public decimal Price
        {
            get { return price; }
        }

        public decimal OriginalPrice
        {
            get { return originalPrice; }
        }

        /// <summary>
        /// Computed on each read rather than stored; for example a price of 2.50 and a quantity of
        /// 4 give 10.00.
        /// </summary>
        public decimal TotalPrice
        {
            get { return price * quantity; }
        }

        public string CustomField
        {
            get { return customField; }
        }

        public int? UserId
        {
            get { return userId; }
        }


        /// <summary>
        /// Lets RecordList&lt;OrderItem&gt; create instances through its new() constraint before it
        /// calls LoadFromDataRow on each one.
        /// </summary>
        public OrderItem() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderItemId"></param>
        /// <param name="productId"></param>
        /// <param name="attributesString"></param>
        /// <param name="attributeValueIds"></param>
        /// <param name="imageId"></param>
        /// <param name="sku"></param>
        /// <param name="productName"></param>
        /// <param name="price"></param>
        /// <param name="quantity"></param>
        public OrderItem(int orderItemId, int productId, string attributesString, string attributeValueIds, int? imageId, string sku, string productName, decimal price, int quantity)
        {
            this.orderItemId = orderItemId;
            this.productId = productId;
            this.attributesString = attributesString;
            this.attributeValueIds = attributeValueIds;
            // Parses the text here so that Attributes matches AttributesString; row-only fields
            // such as OriginalPrice, ShipEstimate and ShipTracking keep their defaults.
            this.attributes = GetAttributesFromString(attributesString);
            this.price = price;
            this.quantity = quantity;
            this.imageId = imageId;
            this.sku = sku;
            this.productName = productName;
        }

        #region ILoadFromDataRow Methods
        /// <summary>
        /// Reads columns by name with direct casts, so a missing column or a DBNull in a
        /// non-nullable column throws, while shipEstimate and customField use 'as string' and
        /// become null. It always returns true, so RecordList keeps every row.
        /// </summary>
        public virtual bool LoadFromDataRow(DataRow row)
        {
            this.orderItemId = (int)row["orderItemId"];
            this.productId = (int)row["productId"];
            this.imageId = DBHelper.ToNullableInt(row["imageId"]);
            this.quantity = (int)row["quantity"];
            this.sku = (string)row["sku"];
            this.productName = (string)row["productName"];
            this.productTypeId = (int)row["productTypeId"];
            this.shipEstimate = row["shipEstimate"] as string;
            this.price = (decimal)row["price"];
            this.originalPrice = (decimal)row["originalPrice"];
            this.customField = row["customField"] as string;
            // userId is read only when the column is present. Otherwise, or when it is DBNull, it
            // stays null.
            if (row.Table.Columns.Contains("userId")) this.userId = DBHelper.ToNullableInt(row["userId"]);

            this.attributesString = row["attributes"] as string;
            this.attributes = OrderItem.GetAttributesFromString(this.attributesString);

            // The relation check lets rows from datasets without tracking tables load;
            // GetParentRows follows the relation from this item row, and only the first tracking
            // row is kept.
            if (row.Table.DataSet.Relations.Contains("orderitem_shiptracking"))
            {
                // RecordList loads each related row through ShipTracking's own LoadFromDataRow.
                RecordList<ShipTracking> shipTrackingList = new RecordList<ShipTracking>(row.GetParentRows("orderitem_shiptracking"));
                if (null == shipTrackingList || 0 == shipTrackingList.Count)
                    this.shipTracking = null;
                else
                    this.shipTracking = shipTrackingList[0];
            }

            return true;
        }
        #endregion ILoadFromDataRow Methods

        #region Data Method

        private static string GetRecurringOrderItemCountCacheKey(string userName)
        {
            return string.Format(@"RecurringOrderItemCount_{0}_{1}", SiteNavigation.GetHost(), userName);
        }

        /// <summary>
        /// Opens the database for the given host rather than the default one; Enterprise Library
        /// matches the values to the procedure's parameters by position, here this item's id and
        /// then the new value.
        /// </summary>
        public void UpdateCustomerField(string host, string value)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_UpdateCustomField",
                orderItemId,
                value);

            database.ExecuteNonQuery(dbCommand);
        }


        /// <summary>
        /// Splits on commas, then splits each piece on colons, and drops pieces that do not give
        /// exactly two parts. Example: 'Color:Red,Size:L,Bad' gives (Color,Red) and (Size,L), and
        /// 'A:b:c' adds nothing. Parts are not trimmed, so 'Color:Red, Size:L' yields the key '
        /// Size'. Null or empty input returns null, not an empty list.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetAttributesFromString(string attributesString)
        {
            List<KeyValuePair<string, string>> list = null;
            if (!String.IsNullOrEmpty(attributesString))
            {
                list = new List<KeyValuePair<string, string>>();
                foreach (string attribute in attributesString.Split(','))
                {
                    string[] pair = attribute.Split(':');
                    if (2 == pair.Length)
                        list.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
                }
            }
            return list;
        }


        /// <summary>
        /// Uses the default database from DBController.CreateDatabase(); values bind by position as
        /// orderItemId, price, quantity.
        /// </summary>
        public static void Update(int orderItemId, decimal price, int quantity)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Update",
                orderItemId, price, quantity);


            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Delete and Restock call the same procedure and differ only in the trailing flag, 0 here
        /// and 1 in Restock.
        /// </summary>
        public static void Delete(int orderItemId)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Delete",
                orderItemId, 0);


            database.ExecuteNonQuery(dbCommand);
        }

        public static void Restock(int orderItemId)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Delete",
                orderItemId, 1);


            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Inserts a new item under orderId and returns nothing, so the caller does not learn the
        /// new item's id.
        /// </summary>
        public static void Add(int orderId, int productId, string attributeValueIds, decimal price, int quantity, string customField)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Add",
                orderId, productId, attributeValueIds, price, quantity, customField);

            database.ExecuteNonQuery(dbCommand);
        }
        #endregion
    }
}
