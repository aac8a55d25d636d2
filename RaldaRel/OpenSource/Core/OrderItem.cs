/*
 * Holds one line of an order (product, SKU, prices, quantity, attributes, shipping and
 * recurring-billing data). The constructor or LoadFromDataRow fills it from a query row, and
 * stored-procedure calls change the matching database row. Attributes are kept twice: as the raw
 * comma-and-colon string, and as the key/value list that GetAttributesFromString parses from it.
 * Both ways of filling the object compute the two together. Instance methods that take a host open
 * that host's database, and where they change a field they keep the in-memory copy in step.
 * Update, Delete, Restock and Add use the default database instead.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Collections.Generic;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Every property is get-only, so state changes only through the constructor, LoadFromDataRow,
    /// UpdateCustomerField and UpdateRecurringBillingFields.
    /// </summary>
    public class OrderItem : ILoadFromDataRow
    {
        #region Variables
        private int orderItemId;
        private int orderId;
        private int productId;
        private int quantity;
        private int productTypeId;

        private int? imageId;

        private string sku;
        private string productName;
        private string shipEstimate;
        private string customField;
        /// <summary>
        /// Raw form of Attributes, e.g. "Color:Red,Size:L"; Attributes is always derived from it
        /// and never set on its own.
        /// </summary>
        private string attributesString;
        private string attributeValueIds;

        private decimal price;
        private decimal originalPrice;

        private int? billingCycle;
        private DateTime? nextBillingDate;

        private ShipTracking shipTracking;

        #endregion

        #region Properties

        public int OrderItemId
        {
            get { return orderItemId; }
        }

        public int OrderId
        {
            get { return orderId; }
        }

        public int ProductId
        {
            get { return productId; }
        }

        public int? ImageId
        {
            get { return this.imageId; }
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

        public ProductTypeEnum ProductType
        {
            // Casts the stored id without checking it against the enum's defined values; an item
            // built by the parameterized constructor has id 0.
            get { return (ProductTypeEnum)productTypeId; }
        }

        public int ProductTypeId
        {
            get { return productTypeId; }
        }

        private int? userId = null;
        private List<KeyValuePair<string, string>> attributes = null;

        public List<KeyValuePair<string, string>> Attributes
        {
            // Null, not an empty list, when the attributes string is null or empty.
            get { return attributes; }
        }

        public string AttributesString
        {
            get { return attributesString; }
        }

        public string AttributeValueIds
        {
            get { return attributeValueIds; }
        }

        public ShipTracking ShipTracking
        {
            get
            {
                return this.shipTracking;
            }
        }

        public string ShipEstimate
        {
            get { return this.shipEstimate; }
        }

        public decimal Price
        {
            get { return price; }
        }

        public decimal OriginalPrice
        {
            get { return originalPrice; }
        }

        public decimal TotalPrice
        {
            // Computed on each read with no rounding here: price 19.99 with quantity 3 gives
            // 59.97. CreateGiftCertificate issues this value.
            get { return price * quantity; }
        }

        public string CustomField
        {
            get { return this.customField; }
        }

        #region Not saved in DB
        public int? UserId
        {
            get { return this.userId; }
        }
        #endregion
        #endregion

        /// <summary>
        /// The billing cycle of a recurring item, in months; null for other items.
        /// </summary>
        public int? BillingCycle
        {
            get { return billingCycle; }
        }

        /// <summary>
        /// When a recurring item is billed next.
        /// </summary>
        public DateTime? NextBillingDate
        {
            get { return nextBillingDate; }
        }

        public OrderItem() { }

        /// <summary>
        /// OrderId, ProductTypeId, OriginalPrice, ShipEstimate, CustomField, ShipTracking and the
        /// billing fields are not set here and stay at 0 or null.
        /// </summary>
        public OrderItem(int orderItemId, int productId, string attributesString, string attributeValueIds, int? imageId,
            string sku, string productName, decimal price, int quantity)
        {
            this.orderItemId = orderItemId;
            this.productId = productId;
            this.attributesString = attributesString;
            this.attributeValueIds = attributeValueIds;
            this.attributes = OrderItem.GetAttributesFromString(attributesString);
            this.price = price;
            this.quantity = quantity;
            this.imageId = imageId;
            this.sku = sku;
            this.productName = productName;
        }

        /// <summary>
        /// Required columns are cast directly, so a missing column throws ArgumentException and a
        /// DBNull value throws InvalidCastException. shipEstimate, customField and attributes are
        /// read with 'as', so DBNull becomes null. Returns true whenever it does not throw.
        /// </summary>
        public virtual bool LoadFromDataRow(DataRow row)
        {
            orderItemId = (int)row["orderItemId"];
            orderId = (int)row["orderId"];
            productId = (int)row["productId"];

            this.imageId = DBHelper.ToNullableInt(row["imageId"]);

            quantity = (int)row["quantity"];

            sku = (string)row["sku"];
            productName = (string)row["productName"];
            productTypeId = (int)row["productTypeId"];
            shipEstimate = row["shipEstimate"] as string;

            // Both prices pass through Utils.Round as they are read, so Price, OriginalPrice and
            // TotalPrice start from the rounded values.
            price = Utils.Round((decimal)row["price"]);
            originalPrice = Utils.Round((decimal)row["originalPrice"]);

            this.customField = row["customField"] as string;

            // userId is read only when the query returns that column; otherwise, or when it is
            // DBNull, it stays null.
            if (row.Table.Columns.Contains("userId"))
                this.userId = DBHelper.ToNullableInt(row["userId"]);

            this.attributesString = row["attributes"] as string;
            // Parsed right away so that Attributes always matches AttributesString.
            attributes = GetAttributesFromString(attributesString);

            // The two billing columns are read together: a row carrying billingCycle must also
            // carry nextBillingDate, or the indexer throws.
            if (row.Table.Columns.Contains("billingCycle"))
            {
                this.billingCycle = DBHelper.ToNullableInt(row["billingCycle"]);
                this.nextBillingDate = DBHelper.ToNullableDateTime(row["nextBillingDate"]);
            }

            // Only when the DataSet defines this relation does the first parent row found through
            // it become ShipTracking, with no parent giving null. Without the relation the field
            // keeps its current value (null on a new object).
            if (row.Table.DataSet.Relations.Contains("orderitem_shiptracking"))
            {
                RecordList<ShipTracking> list = new RecordList<ShipTracking>(row.GetParentRows("orderitem_shiptracking"));
                
                if (list == null || 0 == list.Count)
                    this.shipTracking = null;
                else
                    this.shipTracking = list[0];
            }

            return true;
        }

        /// <summary>
        /// The database is written first, and customField changes only after ExecuteNonQuery
        /// returns, so a failing call leaves the object unchanged.
        /// </summary>
        public void UpdateCustomerField(string host, string value)
        {
            Database database = DBController.CreateDatabase(host);

            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_UpdateCustomField",
                new object[] { this.orderItemId, value });

            database.ExecuteNonQuery(oleDbCommand);

            this.customField = value;
        }

        /// <summary>
        /// Issues a gift certificate worth the item's total price, with a new code; the item's custom field (what the
        /// buyer wrote for it) is its note.
        /// </summary>
        public void CreateGiftCertificate(string host)
        {
            Database database = DBController.CreateDatabase(host);
            // The code is the first 16 of the 32 hex digits of a new GUID, upper-cased, so 16
            // characters from 0-9 and A-F. For example, an item at 12.50 with quantity 3 yields a
            // certificate worth 37.50.
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_GiftCertificate_Add",
                new object[] { this.orderItemId, Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), this.TotalPrice, this.customField }));
        }

        /// <summary>
        /// Moves a recurring item's next billing date one cycle on, from the last one or, the first time, from now;
        /// other items stay as they are.
        /// </summary>
        public void UpdateRecurringBillingFields(string host)
        {
            if (null == this.billingCycle)
                return;
            // The field is set before the database call, so if the update throws, this object
            // already holds the new date but the row does not. DateTime.Now (local time) is the
            // base only when no date was stored.
            this.nextBillingDate = RaldaRel.Commercial.Core.BillingCycle.GetNextBillingDate(this.nextBillingDate ?? DateTime.Now, this.billingCycle.Value);
            Database database = DBController.CreateDatabase(host);
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_Order_Item_UpdateRecurringBilling",
                new object[] { this.orderItemId, this.nextBillingDate }));
        }

        #region Static
        /// <summary>
        /// Gets a site's recurring items whose next billing date has come.
        /// </summary>
        public static List<OrderItem> GetAllRecurringToProcess(string host, DateTime now)
        {
            Database database = DBController.CreateDatabase(host);
            // The caller's now is the only argument passed to the procedure.
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_Item_GetAllRecurringToProcess", now));
            // Only the first result table is used.
            return new RecordList<OrderItem>(ds.Tables[0]);
        }

        /// <summary>
        /// Splits on commas, then each piece on colons, and keeps only pieces with exactly one
        /// colon: "Color:Red,Size:L,Gift,a:b:c" gives (Color,Red) and (Size,L). Nothing is trimmed,
        /// so ", Size:L" yields the key " Size". Null or empty input returns null, while a
        /// non-empty string with no valid pair returns an empty list.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetAttributesFromString(string attributesString)
        {
            List<KeyValuePair<string, string>> attributes = null;
            if (!string.IsNullOrEmpty(attributesString))
            {
                attributes = new List<KeyValuePair<string, string>>();
                foreach (string attribute in attributesString.Split(','))
                {
                    string[] values = attribute.Split(':');
                    if (2 == values.Length)
                        attributes.Add(new KeyValuePair<string, string>(values[0], values[1]));
                }
            }
            return attributes;
        }
        public static void Update(int orderItemId, decimal price, int quantity)
        {
            // Unlike the host-taking instance methods, these static writers use the default
            // database from DBController.CreateDatabase().
            Database database = DBController.CreateDatabase();
            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Update",
                new object[] { orderItemId, price, quantity});
            database.ExecuteNonQuery(oleDbCommand);
        }

        public static void Delete(int orderItemId)
        {
            Database database = DBController.CreateDatabase();
            // Sends 0 as the second argument; Restock calls the same procedure with 1.
            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Delete",
                new object[] { orderItemId, 0 });
            database.ExecuteNonQuery(oleDbCommand);
        }

        public static void Restock(int orderItemId)
        {
            Database database = DBController.CreateDatabase();
            // Same procedure as Delete; only the second argument differs, 1 instead of 0.
            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Delete",
                new object[] { orderItemId, 1 });
            database.ExecuteNonQuery(oleDbCommand);
        }

        public static void Add(int orderId, int productId, string attributeValueIds, decimal price, int quantity, string customField)
        {
            Database database = DBController.CreateDatabase();
            // GetStoredProcCommand binds these values by position, so their order must match the
            // procedure's parameter order.
            System.Data.Common.DbCommand oleDbCommand = database.GetStoredProcCommand("RENBELIX_Order_Item_Add",
                new object[] { orderId, productId, attributeValueIds, price, quantity, customField});
            database.ExecuteNonQuery(oleDbCommand);
        }
        #endregion
    }
}
