/*
 * Loads, displays and writes shop orders through stored procedures. Each read method runs a
 * procedure into a DataSet, names its tables and links them with relations in SetOrderDBRelations,
 * then builds orders with RecordList, which ends up in LoadFromDataRow reading the order row and
 * its related rows. Paged searches leave their total row count in the per-request
 * HttpContext.Items, where the matching count method reads it later in the same request. Status
 * changes walk the configured pipeline processors to pick the next status. The write methods pack
 * addresses, cards, totals and cart items into separator-delimited strings for the add procedures.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    public class Order : ILoadFromDataRow
    {
        #region Private Properties

        /// <summary>
        /// Set only by LoadFromDataRow; every instance method that touches the database uses this
        /// id.
        /// </summary>
        private int orderId;
        private int userId;
        /// <summary>
        /// Null when the parentOrderId column holds DBNull, as converted by DBHelper.ToNullableInt.
        /// </summary>
        private int? parentOrderId;

        private string orderNumber;
        private string shippingMethod;
        private string email;
        private string userIp;
        private string specialInstructions;
        private string customField;
        /// <summary>
        /// Names the processor configuration that GetOrderPipelineActions and
        /// SetToNextStatusInPipeline pass to OrderPipelineProcessor.GetConfiguredProcessors.
        /// </summary>
        private string orderPipeline;

        private DateTime created;

        private OrderStatus orderStatus;
        /// <summary>
        /// Built from the OrderTotal child rows in their row order; OrderTotalAmount treats the
        /// last entry as the order's amount.
        /// </summary>
        private List<OrderTotal> orderTotals;
        private Address billingAddress;
        private Address shippingAddress;

        /// <summary>
        /// Protected so a derived order can fill it in its own LoadOrderItem; it stays null when
        /// the result set has no item table.
        /// </summary>
        protected List<OrderItem> orderItems;

        private List<OrderNote> orderNotes;

        /// <summary>
        /// Null unless the payment transaction relation exists; both GetLast...Transaction methods
        /// return null in that case.
        /// </summary>
        private List<PaymentTransaction> paymentTransactions = null;
        private CheckoutPaymentType checkoutPaymentType;
        private CreditCard creditCard;

        /// <summary>
        /// Holds distinct trackings gathered from the order items, or null when there are none, so
        /// callers test for null rather than for an empty list.
        /// </summary>
        private List<ShipTracking> shipTrackings;

        #endregion

        #region Public Properties

        public int OrderId
        {
            get { return orderId; }
        }

        public int UserId
        {
            get { return userId; }
        }

        public string OrderNumber
        {
            get { return orderNumber; }
        }

        public string ShippingMethod
        {
            get { return shippingMethod; }
        }

        public string Email
        {
            get { return email; }
        }

        public string UserIp
        {
            get { return userIp; }
        }

        public string SpecialInstructions
        {
            get { return specialInstructions; }
        }

        public string CustomField
        {
            get { return customField; }
        }

        public string OrderPipeline
        {
            get { return orderPipeline; }
        }

        public DateTime Created
        {
            get { return created; }
        }


        public int? ParentOrderId
        {
            get { return parentOrderId; }
        }

        public List<OrderTotal> OrderTotals
        {
            get { return orderTotals; }
        }

        public OrderStatus OrderStatus
        {
            get { return orderStatus; }
        }

        public Address BillingAddress
        {
            get { return billingAddress; }
        }

        public Address ShippingAddress
        {
            get { return shippingAddress; }
        }

        public List<OrderItem> OrderItems
        {
            get { return orderItems; }
        }

        public List<OrderNote> OrderNotes
        {
            get { return orderNotes; }
        }

        public List<PaymentTransaction> PaymentTransactions
        {
            get { return paymentTransactions; }

            // The setter lets a caller replace the loaded transactions, which changes what
            // GetLastAuthorizationTransaction and GetLastCaptureOrSaleTransaction find.
            set { paymentTransactions = value; }
        }

        public CheckoutPaymentType CheckoutPaymentType
        {
            get { return checkoutPaymentType; }

            set { checkoutPaymentType = value; }
        }

        public CreditCard CreditCard
        {
            get { return creditCard; }
        }

        /// <summary>
        /// Null when no order item carries a tracking or when items were not loaded.
        /// </summary>
        public List<ShipTracking> ShipTrackings {
            get { return shipTrackings; }
		}

        public string ShipTrackingsHtml
        {
            // With no trackings it returns the encoded shipping method; otherwise it returns one
            // link per tracking, separated by a comma and a non-breaking space, such as "Carrier#:
            // <a ...>123</a>, &nbsp;Carrier#: <a ...>456</a>".
            get {
                StringBuilder html = new StringBuilder();
                if (null == shipTrackings) {
                    return HttpUtility.HtmlEncode(shippingMethod);
                }

                foreach (ShipTracking shipTracking in shipTrackings) {
                    // Only entries after the first get the separator, because the builder is still
                    // empty when the first link is written.
                    if (html.Length > 0) {
                        html.Append(", &nbsp;");

                    }
                    // The carrier name and number are encoded as text and the URL as an attribute
                    // value, so the result can be put straight into a page or a mail token.
                    html.AppendFormat("{0}#: <a href=\"{1}\" target=\"_blank\">{2}</a>", HttpUtility.HtmlEncode(shipTracking.Carrier.Name), HttpUtility.HtmlAttributeEncode(shipTracking.TrackingUrl), HttpUtility.HtmlEncode(shipTracking.TrackingNumber));
                }

                return html.ToString();
            }
		}

        public decimal OrderTotalAmount
        {
            get {
                // Takes the last total in list order as the order amount; with totals Subtotal 10,
                // Tax 1 and Total 11 it returns 11, and with no totals it returns 0. It throws if
                // orderTotals was never loaded.
                return orderTotals.Count > 0 ? OrderTotals[orderTotals.Count - 1].Amount : 0;
            }
        }

        public int OrderItemCount
        {
            // Sums item quantities rather than counting lines: two lines with quantities 3 and 2
            // give 5. It gives 0 when items were not loaded.
            get {
                int itemCount = 0;
                if (null != orderItems) {
                    foreach (OrderItem orderItem in orderItems) {
                        itemCount += orderItem.Quantity;
                    }
                }
                return itemCount;
            }
        }

        #endregion

        public Order()
        {           
        }

        /// <summary>
        /// Expects the row's DataSet to carry the relations added by SetOrderDBRelations. Status,
        /// totals, both addresses and payment type are required and throw ApplicationException when
        /// their relation is missing; items, notes, transactions and card are loaded only when
        /// present. It always returns true.
        /// </summary>
        public virtual bool LoadFromDataRow(DataRow row)
        {
            // Direct casts throw InvalidCastException if these columns are DBNull, so the
            // procedures must fill them; the columns below read with "as string" become null
            // instead.
            orderId = (int)row["orderId"];
            userId = (int)row["userId"];
            created = (DateTime)row["created"];

            orderNumber = (string)row["orderNumber"];
            shippingMethod = (string)row["shippingMethod"];
            email = (string)row["email"];
            userIp = (string)row["userIp"];
            specialInstructions = row["specialInstructions"] as string;
            customField = row["customField"] as string;
            orderPipeline = row["orderPipeline"] as string;
            parentOrderId = DBHelper.ToNullableInt(row["parentOrderId"]);

            if (row.Table.DataSet.Relations.Contains("order_orderstatus")) {
                // Status, addresses and payment type are parent rows, so the first parent row is
                // taken as the single value.
                orderStatus = new RecordList<OrderStatus>(row.GetParentRows("order_orderstatus"))[0];
            }
            else {
                throw new ApplicationException("OrderStatus data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_ordertotal")) {
                orderTotals = new RecordList<OrderTotal>(row.GetChildRows("order_ordertotal"));
            } else {
                throw new ApplicationException("ORDER_ORDERTOTAL data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_shippingAddress")) {
                shippingAddress = (new RecordList<Address>(row.GetParentRows("order_shippingAddress")))[0];
            }
            else {
                throw new ApplicationException("ShippingAddress data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_billingAddress")) {
                billingAddress = (new RecordList<Address>(row.GetParentRows("order_billingAddress")))[0];
            }
            else {
                throw new ApplicationException("ShippingAddress data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_checkoutpaymenttype")) {
                checkoutPaymentType = new RecordList<CheckoutPaymentType>(row.GetParentRows("order_checkoutpaymenttype"))[0];
            }
            else {
                throw new ApplicationException("CheckoutPaymentType data is expected when loading Order.");
            }

            // Runs before the tracking pass below, which reads orderItems; a subclass overriding
            // LoadOrderItem therefore also decides which trackings are found.
            LoadOrderItem(row);

            if (row.Table.DataSet.Relations.Contains("order_ordernote")) {
                orderNotes = new RecordList<OrderNote>(row.GetChildRows("order_ordernote"));
            }

            if (row.Table.DataSet.Relations.Contains("order_paymenttransaction")) {
                paymentTransactions = new RecordList<PaymentTransaction>(row.GetChildRows("order_paymenttransaction"));
            }
		
            if (row.Table.DataSet.Relations.Contains("order_credit")) {
                // Only the first card row is kept; with no rows creditCard stays null.
                List<CreditCard> l = new RecordList<CreditCard>(row.GetChildRows("order_credit"));
                if(l != null && l.Count > 0)
                    creditCard = l[0];
            }

			// Several items can share one tracking, so a dictionary of seen ids keeps each
			// tracking once, in the order of its first item: items with tracking ids 4, 4, 9 give
			// two trackings, 4 and 9.
			if (null != orderItems) {
                shipTrackings = new List<ShipTracking>();
                Dictionary<int, bool> shipTrackingIdDictionary = new Dictionary<int, bool>();
                foreach (OrderItem orderItem in orderItems) {
                    if (orderItem.ShipTracking != null && !shipTrackingIdDictionary.ContainsKey(orderItem.ShipTracking.ShipTrackingId)) {
                        shipTrackings.Add(orderItem.ShipTracking);
                        shipTrackingIdDictionary.Add(orderItem.ShipTracking.ShipTrackingId, true);
                    }
                }

                // An empty list becomes null, which makes ShipTrackingsHtml fall back to the
                // shipping method.
                if (0 == shipTrackings.Count) {
                    shipTrackings = null;
                }
			}

            return true;
        }

        /// <summary>
        /// Virtual hook for loading items; the base version reads the OrderItem child rows and
        /// leaves orderItems unchanged when the relation is absent.
        /// </summary>
        protected virtual void LoadOrderItem(DataRow row)
        {
            if (row.Table.DataSet.Relations.Contains("order_orderitem")) {
                orderItems = new RecordList<OrderItem>(row.GetChildRows("order_orderitem"));
            }
        }

        #region Order Pipeline Methods

        /// <summary>
        /// Returns the processors from this order's pipeline whose source status equals the current
        /// status and that are web driven, keeping configuration order. It uses the host-less
        /// overload of GetConfiguredProcessors.
        /// </summary>
        public List<OrderPipelineProcessor> GetOrderPipelineActions()
        {
            List<OrderPipelineProcessor> list = new List<OrderPipelineProcessor>();

            foreach (OrderPipelineProcessor action in OrderPipelineProcessor.GetConfiguredProcessors(orderPipeline)) {
                if (orderStatus.StatusId == action.OrderStatusIdSource && action.IsWebDriven) {
                    list.Add(action);
                }
            }
            return list;
        }

        public void SetToNextStatusInPipeline(string note)
        {
            // Uses the host of the current request; background code without one should call the
            // overload that takes a host.
            SetToNextStatusInPipeline(SiteNavigation.GetHost(), note);
        }

        /// <summary>
        /// Walks the configured processors in order, finds the first whose source status matches
        /// the current status, and moves to the source status of the next processor that is not
        /// bypassed. For example, with sources 1, 3, 5, current status 3, and the processor for 5
        /// bypassed, no later processor remains, so the target stays 7. If the current status is
        /// not found the target is 7 as well. The new status and note are written through
        /// SetStatus.
        /// </summary>
        public void SetToNextStatusInPipeline(string host, string note)
        {
            int orderStatusIdTarget = 7;

            bool found = false;
            foreach (OrderPipelineProcessor action in OrderPipelineProcessor.GetConfiguredProcessors(host, orderPipeline)) {
                // Once the current step is found, each later processor is tested for bypass; the
                // first that is not bypassed ends the walk.
                if (found) {
                    if (!BypassShipping(host, action) 
                            && !BypassAwaitingPaypalPaymentCleared(action)) {

                        orderStatusIdTarget = action.OrderStatusIdSource;
                        break;
                    }
                } else {
                    if (orderStatus.StatusId == action.OrderStatusIdSource) {
                        found = true;
                    }
                }
            }

            SetStatus(host, orderId, orderStatusIdTarget, note);
        }

        /// <summary>
        /// A processor is skipped only when it is flagged as a download bypass and the order's
        /// shipping method is a download method for this host.
        /// </summary>
        private bool BypassShipping(string host, OrderPipelineProcessor processor)
        {
            return processor.IsDownloadBypass
                        && ShipType.IsDownloadMethod(host, shippingMethod);
        }

        /// <summary>
        /// Applies only to the processor with id 25; it is skipped when the last successful
        /// authorization's CVV field equals "Completed". Any other processor, or an order with no
        /// successful authorization, is never skipped here.
        /// </summary>
        private bool BypassAwaitingPaypalPaymentCleared(OrderPipelineProcessor processor)
        {
            if (processor.OrderPipelineProcessorId == 25) {
                PaymentTransaction lastAuthorizationTransaction = GetLastAuthorizationTransaction();

                if (null != lastAuthorizationTransaction) {
			        return lastAuthorizationTransaction.CVV.Equals("Completed");
				} 
            }

            return false;
        }

        /// <summary>
        /// Scans from the end of the list, so "last" means the latest successful Authorize in list
        /// order; failed transactions are passed over.
        /// </summary>
        public PaymentTransaction GetLastAuthorizationTransaction()
        {
            if (null == paymentTransactions) {
                return null;
            }

            for (int i = paymentTransactions.Count - 1; i >= 0; --i) {
                PaymentTransaction transaction = paymentTransactions[i];
                if (PaymentTransactionType.Authorize == transaction.PaymentTransactionType
                    && transaction.Success) {
                    return transaction;
                }
            }
            return null;
        }

        /// <summary>
        /// Same backward scan, matching successful Capture or Sale transactions.
        /// </summary>
        public PaymentTransaction GetLastCaptureOrSaleTransaction()
        {
            if (null == paymentTransactions) {
                return null;
            }

            for (int i = paymentTransactions.Count - 1; i >= 0; --i) {
                PaymentTransaction transaction = paymentTransactions[i];
                if ((PaymentTransactionType.Capture == transaction.PaymentTransactionType
                    || PaymentTransactionType.Sale == transaction.PaymentTransactionType)
                    && transaction.Success) {
                    return transaction;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Adds the mail or page tokens for this order. NameValueCollection.Add appends to a key
        /// that already exists rather than replacing it. Address parts are HTML-encoded,
        /// ShipTrackings and DetailHtml are already HTML, and the first four values are added as
        /// they stand. Both addresses, their countries and the payment type must be loaded.
        /// </summary>
        public virtual void AddTokens(SiteConfigurationSection section, NameValueCollection tokens)
        {
            tokens.Add("Order.OrderNumber", OrderNumber);
            tokens.Add("Order.Email", Email);
            tokens.Add("Order.PaymentMethod", this.CheckoutPaymentType.Type);
            tokens.Add("Order.ShippingMethod", this.ShippingMethod);

            tokens.Add("Order.ShipTrackings", ShipTrackingsHtml);

            tokens.Add("Order.ShippingAddress.FirstName", HttpUtility.HtmlEncode(ShippingAddress.FirstName));
            tokens.Add("Order.ShippingAddress.LastName", HttpUtility.HtmlEncode(ShippingAddress.LastName));
            // Builds the street block with optional lines: company "Acme", address lines "1 Main
            // St" and "Unit 2" give "Acme<br />1 Main St<br />Unit 2"; empty company or second
            // line are left out along with their break.
            tokens.Add("Order.ShippingAddress.Address",
                (!string.IsNullOrEmpty(ShippingAddress.CompanyName) ? HttpUtility.HtmlEncode(ShippingAddress.CompanyName) + "<br />" : "")
                + HttpUtility.HtmlEncode(ShippingAddress.Address1)
                + (!string.IsNullOrEmpty(ShippingAddress.Address2) ? "<br />" + HttpUtility.HtmlEncode(ShippingAddress.Address2) : ""));
            tokens.Add("Order.ShippingAddress.City", HttpUtility.HtmlEncode(ShippingAddress.City));
            tokens.Add("Order.ShippingAddress.State", HttpUtility.HtmlEncode(ShippingAddress.State));
            tokens.Add("Order.ShippingAddress.Zipcode", HttpUtility.HtmlEncode(ShippingAddress.Zipcode));
            tokens.Add("Order.ShippingAddress.Country", HttpUtility.HtmlEncode(ShippingAddress.Country.Name));

            tokens.Add("Order.BillingAddress.FirstName", HttpUtility.HtmlEncode(BillingAddress.FirstName));
            tokens.Add("Order.BillingAddress.LastName", HttpUtility.HtmlEncode(BillingAddress.LastName));
            tokens.Add("Order.BillingAddress.Address",
                (!string.IsNullOrEmpty(BillingAddress.CompanyName) ? HttpUtility.HtmlEncode(BillingAddress.CompanyName) + "<br />" : "")
                + HttpUtility.HtmlEncode(BillingAddress.Address1)
                + (!string.IsNullOrEmpty(BillingAddress.Address2) ? "<br />" + HttpUtility.HtmlEncode(BillingAddress.Address2) : ""));
            tokens.Add("Order.BillingAddress.City", HttpUtility.HtmlEncode(BillingAddress.City));
            tokens.Add("Order.BillingAddress.State", HttpUtility.HtmlEncode(BillingAddress.State));
            tokens.Add("Order.BillingAddress.Zipcode", HttpUtility.HtmlEncode(BillingAddress.Zipcode));
            tokens.Add("Order.BillingAddress.Country", HttpUtility.HtmlEncode(BillingAddress.Country.Name));

            // Items must have been loaded, because GetDetailHtml loops over orderItems directly.
            tokens.Add("Order.DetailHtml", GetDetailHtml(section));

        }

        /// <summary>
        /// Renders a five-column table: a header row, one row per item with the name, attributes,
        /// SKU, unit price, quantity and line total, then one row per order total. Currency uses
        /// the current culture's "C" format.
        /// </summary>
        protected virtual string GetDetailHtml(SiteConfigurationSection section)
        {
            StringWriter result = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(result);

            // Detail Table
            writer.WriteBeginTag("table");
            writer.WriteAttribute("style", "width:100%;");
            writer.Write(HtmlTextWriter.TagRightChar);

            // Table Header
            writer.Write("<tr><th style='text-align:left;'>Product Name</th><th style='text-align:left; width:100px;'>SKU</th><th style='text-align:left; width:100px;'>Unit Price</th><th style='text-align:left; width:50px;'>Qty.</th><th style='text-align:left; width:100px;'>Total Price</th></tr>");

            // Order Items
            foreach (OrderItem orderItem in orderItems) {
                // WriteFullBeginTag writes a tag with no attributes; WriteBeginTag in other places
                // leaves the tag open so attributes can follow until TagRightChar closes it.
                writer.WriteFullBeginTag("tr");

                // Product Name
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderItem.ProductName);
                writer.WriteBreak();
                // attributes
                if (null != orderItem.Attributes) {
                    // Attributes follow the name on a new line; the first gets leading spaces and
                    // later ones a comma, giving for example "   Size: M, Color: Red" with each
                    // key in bold.
                    bool first = true;
                    foreach (KeyValuePair<string, string> kvp in orderItem.Attributes) {
                        if (first) {
                            writer.WriteEncodedText("   ");
                            first = false;
                        } else {
                            writer.WriteEncodedText(", ");
                        }
                        writer.WriteFullBeginTag("b");
                        writer.WriteEncodedText(kvp.Key + ": ");
                        writer.WriteEndTag("b");
                        writer.WriteEncodedText(kvp.Value);
                    }
                }
                writer.WriteEndTag("td");

                // Sku
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderItem.SKU);
                writer.WriteEndTag("td");

                // Price
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderItem.Price.ToString("C"));
                writer.WriteEndTag("td");

                // Qty.
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderItem.Quantity.ToString());
                writer.WriteEndTag("td");

                // Total
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderItem.TotalPrice.ToString("C"));
                writer.WriteEndTag("td");

                writer.WriteEndTag("tr");
            }

            // Order Totals (e.g. Subtotal, Discount, Taxes, Shipping, Total)
            foreach (OrderTotal orderTotal in orderTotals) {
                // Each total's label spans the first four columns, right-aligned, so its amount
                // lines up under the Total Price column.
                writer.WriteFullBeginTag("tr");
                writer.WriteBeginTag("td");
                writer.WriteAttribute("colspan", "4");
                writer.WriteAttribute("style", "text-align:right;font-weight:bold;");
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteEncodedText(orderTotal.Name + ": ");
                writer.WriteEndTag("td");
                writer.WriteFullBeginTag("td");
                writer.WriteEncodedText(orderTotal.Amount.ToString("C"));
                writer.WriteEndTag("td");
                writer.WriteEndTag("tr");
            }

            writer.WriteEndTag("table");

            return result.ToString();
        }

        /// <summary>
        /// Runs the delete procedure with this order's id against the database of the current
        /// request's host.
        /// </summary>
        public void Delete()
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("dbo.RENBELIX_Order_Delete", orderId); 
            database.ExecuteNonQuery(commandWrapper);
        }

        /// <summary>
        /// Goes through the static Restock, which loads the order again by id before restocking its
        /// items.
        /// </summary>
        public void Restock()
        {
            Restock(OrderId);
        }

        public static Order Get(int orderId)
        {
            return Get(SiteNavigation.GetHost(), orderId);
        }

        public static Order Get(string host, int orderId)
        {  
            // Passes null as the user name when Utils.CanManageOrder() is true and the current
            // user's name otherwise; the procedure receives that value along with the id.
            return Get(host, orderId, Utils.CanManageOrder() ? null : Utils.GetUserName());  
        }

        /// <summary>
        /// Returns the first order built from the first table, or null when the procedure returns
        /// no order row.
        /// </summary>
        public static Order Get(string host, int orderId, string userName)
        {  
            Database database = DBController.CreateDatabase(host); 
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_Get", orderId, userName); 
            DataSet ds = database.ExecuteDataSet(commandWrapper); 
            // Table names and relations must be set before RecordList runs, since LoadFromDataRow
            // looks the relations up by name.
            SetOrderDBRelations(ds);

            List<Order> list = (new RecordList<Order>(ds.Tables[0]));
            if (list != null && list.Count > 0) 
                return list[0]; 
            else 
                return null; 
        } 

		/// <summary>
		/// Fetches one order for a user name on the given host and returns null when none comes
		/// back.
		/// </summary>
		public static Order GetLastOrder(string host, string userName)
		{
			Database database = DBController.CreateDatabase(host);
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_GetLastOrder", userName);
            DataSet ds = database.ExecuteDataSet(commandWrapper);
            SetOrderDBRelations(ds);

            List<Order> list = (new RecordList<Order>(ds.Tables[0]));
            if (list != null && list.Count > 0) 
                return list[0]; 
            else 
                return null; 
		} 

        /// <summary>
        /// Looks up by order number on the current host's database, passing a null user name.
        /// </summary>
        public static Order Get(string orderNumber)
        {
            return Get(orderNumber, null);
        }

        public static Order Get(string orderNumber, string userName)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_GetByOrderNumber", orderNumber, userName);
            DataSet ds = database.ExecuteDataSet(commandWrapper);
            SetOrderDBRelations(ds);

            List<Order> list = (new RecordList<Order>(ds.Tables[0]));
            if (list != null && list.Count > 0) 
                return list[0]; 
            else 
                return null; 
        } 

        /// <summary>
        /// Returns the first order whose custom field the procedure matches, or null.
        /// </summary>
        public static Order GetByCustomField(string customField)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_GetByCustomField", customField);
            DataSet ds = database.ExecuteDataSet(commandWrapper);
            SetOrderDBRelations(ds);

            List<Order> list = (new RecordList<Order>(ds.Tables[0]));
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        } 

        /// <summary>
        /// Runs a paged search; keywords pass through Utils.ConvertToFullTextSearchString first.
        /// The total row count from the output parameter is stored in HttpContext.Items under a key
        /// built from the raw keywords, dates and status, so GetOrderCount with the same arguments
        /// in the same request can read it.
        /// </summary>
        public static List<Order> Search(string keywords, DateTime from, DateTime to, int? orderStatusId, int rowsPerPage, int rowIndex, string sortBy)
        { 
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_Search"); 

            database.AddInParameter(commandWrapper, "@keywords", System.Data.DbType.String, Utils.ConvertToFullTextSearchString(keywords)); 
            database.AddInParameter(commandWrapper, "@from", System.Data.DbType.DateTime, from);
            database.AddInParameter(commandWrapper, "@to", System.Data.DbType.DateTime, to);
            database.AddInParameter(commandWrapper, "@orderStatusId", System.Data.DbType.Int32, orderStatusId);
            database.AddInParameter(commandWrapper, "@rowsPerPage", System.Data.DbType.Int32, rowsPerPage);
            database.AddInParameter(commandWrapper, "@rowIndex", System.Data.DbType.Int32, rowIndex); 
            // A sort ending in " DESC" loses those five characters and sets ascending to false:
            // "created DESC" becomes "created" with asc false. With no sort text neither parameter
            // is added.
            if (!String.IsNullOrEmpty(sortBy)) { 
                bool asc = true; 
                if (sortBy.EndsWith(" DESC")) { 
                    sortBy = sortBy.Substring(0, sortBy.Length - 5); 
                    asc = false; 
                } 
                database.AddInParameter(commandWrapper, "@orderBy", System.Data.DbType.String, sortBy);
                database.AddInParameter(commandWrapper, "@asc", System.Data.DbType.Boolean, asc);

            } 

                // Output parameters are read only after the command has run, which is why the
                // count is fetched after ExecuteDataSet.
                database.AddOutParameter(commandWrapper, "@totalOrders", System.Data.DbType.Int32, 4);

                DataSet ds = database.ExecuteDataSet(commandWrapper);
                int totalOrders = (int)database.GetParameterValue(commandWrapper, "@totalOrders");

                SetOrderDBRelations(ds);
                RecordList<Order> list = new RecordList<Order>(ds.Tables[0]);

                if (null != HttpContext.Current) { 
                    HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)] = totalOrders; 
                } 
                return list; 
        } 

        /// <summary>
        /// Only reads the value Search stored; it returns 0 outside a request or when Search has
        /// not run with the same arguments earlier in this request.
        /// </summary>
        public static int GetOrderCount(string keywords, DateTime from, DateTime to, int? orderStatusId)
        { 
            int count = 0; 
            if (HttpContext.Current != null && null != HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)]) {
                count = (int)HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)];
            } 
            return count; 
        } 

        private static string GetOrderCountCacheKey(string keywords, DateTime from, DateTime to, int? orderStatusId)
        { 
            // The key holds the host and every filter, so searches for different sites or filters
            // in one request keep separate counts; the dates are formatted with the current
            // culture.
            return string.Format("OrderCount_{0}_{1}_{2}_{3}_{4}", SiteNavigation.GetHost(), keywords, from, to, orderStatusId); 
        } 

        /// <summary>
        /// Same paging and sort handling as Search, filtered by user name; the total is kept for
        /// GetSummaryOrderCount.
        /// </summary>
        public static List<Order> GetSummary(string userName, int rowsPerPage, int rowIndex, string sortBy)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_GetSummary");

            database.AddInParameter(commandWrapper, "@userName", System.Data.DbType.String, userName);
            database.AddInParameter(commandWrapper, "@rowsPerPage", System.Data.DbType.Int32, rowsPerPage);
            database.AddInParameter(commandWrapper, "@rowIndex", System.Data.DbType.Int32, rowIndex);
            if (!String.IsNullOrEmpty(sortBy))
            {
                bool asc = true;
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    asc = false;
                }
                database.AddInParameter(commandWrapper, "@orderBy", System.Data.DbType.String, sortBy);
                database.AddInParameter(commandWrapper, "@asc", System.Data.DbType.Boolean, asc);

            }

            database.AddOutParameter(commandWrapper, "@totalOrders", System.Data.DbType.Int32, 4);

            DataSet ds = database.ExecuteDataSet(commandWrapper);
            int totalOrders = (int)database.GetParameterValue(commandWrapper, "@totalOrders");

            SetOrderDBRelations(ds);
            RecordList<Order> list = new RecordList<Order>(ds.Tables[0]);

            if (null != HttpContext.Current)
            {
                HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)] = totalOrders;
            }
            return list;
        }

        /// <summary>
        /// Returns 0 unless GetSummary ran for the same user earlier in this request.
        /// </summary>
        public static int GetSummaryOrderCount(string userName)
        {
            int count = 0;
            if (HttpContext.Current != null && null != HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)])
            {
                count = (int)HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)];
            }
            return count;
        }

        private static string GetSummaryOrderCountCacheKey(string userName)
        {
            return string.Format("SummaryOrderCount_{0}_{1}", SiteNavigation.GetHost(), userName);
        }

        /// <summary>
        /// Takes the status ids as one string passed unchanged to the procedure; the total is kept
        /// for GetActiveOrdersCount under the host, dates and that string.
        /// </summary>
        public static List<Order> GetActiveOrders(DateTime from, DateTime to, string orderStatusIds, int rowsPerPage, int rowIndex, string sortBy)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_GetByDateRangeAndStatusList");

            database.AddInParameter(commandWrapper, "@from", System.Data.DbType.DateTime, from);
            database.AddInParameter(commandWrapper, "@to", System.Data.DbType.DateTime, to);
            database.AddInParameter(commandWrapper, "@orderStatusIds", System.Data.DbType.String, orderStatusIds);
            database.AddInParameter(commandWrapper, "@rowsPerPage", System.Data.DbType.Int32, rowsPerPage);
            database.AddInParameter(commandWrapper, "@rowIndex", System.Data.DbType.Int32, rowIndex);
            if (!String.IsNullOrEmpty(sortBy))
            {
                bool asc = true;
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    asc = false;
                }
                database.AddInParameter(commandWrapper, "@orderBy", System.Data.DbType.String, sortBy);
                database.AddInParameter(commandWrapper, "@asc", System.Data.DbType.Boolean, asc);

            }

            database.AddOutParameter(commandWrapper, "@totalOrders", System.Data.DbType.Int32, 4);

            DataSet ds = database.ExecuteDataSet(commandWrapper);
            int totalOrders = (int)database.GetParameterValue(commandWrapper, "@totalOrders");

            SetOrderDBRelations(ds);
            RecordList<Order> list = new RecordList<Order>(ds.Tables[0]);

            if (null != HttpContext.Current)
            {
                HttpContext.Current.Items[GetActiveOrdersCountCacheKey(from, to, orderStatusIds)] = totalOrders;
            }
            return list; 
        }

        /// <summary>
        /// Returns 0 unless GetActiveOrders ran with the same dates and status string earlier in
        /// this request.
        /// </summary>
        public static int GetActiveOrdersCount(DateTime from, DateTime to, string orderStatusIds)
        {
            int count = 0;
            if (HttpContext.Current != null && null != HttpContext.Current.Items[GetActiveOrdersCountCacheKey(from, to, orderStatusIds)])
            {
                count = (int)HttpContext.Current.Items[GetActiveOrdersCountCacheKey(from, to, orderStatusIds)];
            }
            return count;
        }

        private static string GetActiveOrdersCountCacheKey(DateTime from, DateTime to, string orderStatusIds)
        {
            return string.Format("ActiveOrdersCount_{0}_{1}_{2}_{3}", SiteNavigation.GetHost(), from, to, orderStatusIds);
        }

        public static List<Order> GetByStatus(string host, int orderStatusId)
        {
            // Delegates to the generic version so a derived order type can reuse the same query
            // and table setup.
            return GetByStatus<Order>(host, orderStatusId);
        }

        /// <summary>
        /// Gets a site's orders in a status as orders of a derived type.
        /// </summary>
        protected static List<T> GetByStatus<T>(string host, int orderStatusId) where T : Order, new()
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_SearchByStatus", orderStatusId);
            DataSet ds = database.ExecuteDataSet(commandWrapper);
            SetOrderDBRelations(ds);

            return (new RecordList<T>(ds.Tables[0])); 
        }

        public static void SetStatus(int orderId, int orderStatusId, string note)
        {
            SetStatus(SiteNavigation.GetHost(), orderId, orderStatusId, note);
        }

        /// <summary>
        /// Writes the new status and note through one procedure on the given host's database;
        /// SetToNextStatusInPipeline ends here.
        /// </summary>
        public static void SetStatus(string host, int orderId, int orderStatusId, string note)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_SetStatus", orderId, orderStatusId, note);
            database.ExecuteNonQuery(commandWrapper);
        }

        public static void AddNote(int orderId, string note)
        {
            Database database = DBController.CreateDatabase();
            // Passes null for the created time; the overload below passes an explicit time
            // instead.
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, null);
            database.ExecuteNonQuery(commandWrapper);
        }

        public static void AddNote(int orderId, string note, DateTime created)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, created);
            database.ExecuteNonQuery(commandWrapper);
        }

        /// <summary>
        /// Same as the first AddNote but against the given host's database, for code running
        /// outside a request.
        /// </summary>
        public static void AddNote(string host, int orderId, string note)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, null);
            database.ExecuteNonQuery(commandWrapper);
        }

        

        /// <summary>
        /// Loads the order through Get, so the current host and the same user rule apply, then
        /// restocks each item by its item id.
        /// </summary>
        public static void Restock(int orderId)
        {
            Order order = Get(orderId);

            foreach (OrderItem orderItem in order.OrderItems) {
                OrderItem.Restock(orderItem.OrderItemId);
            }
        }

        /// <summary>
        /// Table names and relations depend on the procedure's result order: Order, OrderStatus,
        /// OrderTotal, the address tables handled by Address.SetTableRelations, and
        /// CheckoutPaymentType. If more tables follow, they are taken as OrderItem, ShipTracking,
        /// ShipCarrier, OrderNote, PaymentTransaction and then the card tables. Relation names here
        /// must match the names LoadFromDataRow tests.
        /// </summary>
        private static void SetOrderDBRelations(DataSet ds)
        {
            int tableIndex = 0;
            ds.Tables[tableIndex++].TableName = "Order";
            ds.Tables[tableIndex++].TableName = "OrderStatus";
            ds.Tables[tableIndex++].TableName = "OrderTotal";

            ds.Relations.Add("order_orderstatus", ds.Tables["OrderStatus"].Columns["orderStatusId"], ds.Tables["Order"].Columns["orderStatusId"]);
            ds.Relations.Add("order_ordertotal", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderTotal"].Columns["orderId"]);

            // Address.SetTableRelations names its own tables and returns the next unused index, so
            // the tables after it keep their positions.
            tableIndex = Address.SetTableRelations(ds, tableIndex);
            ds.Relations.Add("order_shippingAddress", ds.Tables["Address"].Columns["addressId"], ds.Tables["Order"].Columns["shippingAddressId"]);
            ds.Relations.Add("order_billingAddress", ds.Tables["Address"].Columns["addressId"], ds.Tables["Order"].Columns["billingAddressId"]);

            ds.Tables[tableIndex++].TableName = "CheckoutPaymentType";
            ds.Relations.Add("order_checkoutpaymenttype", ds.Tables["CheckoutPaymentType"].Columns["checkoutPaymentTypeId"], ds.Tables["Order"].Columns["checkoutPaymentTypeId"]);

            // Results with only the header tables stop here, so their orders load without items,
            // notes, transactions or card.
            if (ds.Tables.Count > tableIndex) {
                ds.Tables[tableIndex++].TableName = "OrderItem";
                ds.Tables[tableIndex++].TableName = "ShipTracking";
                ds.Tables[tableIndex++].TableName = "ShipCarrier";
                ds.Tables[tableIndex++].TableName = "OrderNote";
                ds.Tables[tableIndex++].TableName = "PaymentTransaction";

                ds.Relations.Add("order_orderitem", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderItem"].Columns["orderId"]);
                ds.Relations.Add("orderitem_shiptracking", ds.Tables["ShipTracking"].Columns["shipTrackingId"], ds.Tables["OrderItem"].Columns["shipTrackingId"]);
                ds.Relations.Add("shiptracking_shipcarrier", ds.Tables["ShipCarrier"].Columns["carrierId"], ds.Tables["ShipTracking"].Columns["carrierId"]);
                ds.Relations.Add("order_ordernote", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderNote"].Columns["orderId"]);
                ds.Relations.Add("order_paymenttransaction", ds.Tables["Order"].Columns["orderId"], ds.Tables["PaymentTransaction"].Columns["orderId"]);

                // The card helper also returns the next index; the order_credit relation needs its
                // table to be named CreditCard.
                tableIndex = CreditCard.SetCreditCardQueryDBRelations(ds, tableIndex);
                ds.Relations.Add("order_credit", ds.Tables["Order"].Columns["orderId"], ds.Tables["CreditCard"].Columns["orderId"]);
            }
        }

        #region Database Writing

        /// <summary>
        /// Inserts an order from the current checkout and returns the scalar the procedure selects,
        /// as a string. Reads the client IP from HttpContext.Current, so it needs a live request.
        /// Card values are sent only for credit card payment types, and null otherwise.
        /// </summary>
        public static string Add(string userName, string cartUserName, string email, decimal discountRate, 
                string shippingMethod, Address shippingAddress, Address billingAddress, 
                CheckoutPaymentTypeEnum checkoutPaymentType, CreditCard creditCard, 
                List<OrderTotal> orderTotals, int? orderStatusId)
        {
            
            string userHostAddress = HttpContext.Current.Request.UserHostAddress;

            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_Add",
		        userName, cartUserName, email, userHostAddress, discountRate, shippingMethod, 
	            ConvertAddressValues(shippingAddress), ConvertAddressValues(billingAddress), 
                (int)checkoutPaymentType, checkoutPaymentType.ToString(), CheckoutPaymentType.IsCreditCardPayment(checkoutPaymentType) ? ConvertCreditCardValues(creditCard) : null,
 		        ConvertOrderTotalValues(orderTotals), orderStatusId);
            object id = database.ExecuteScalar(commandWrapper);

            return id.ToString(); 
        }

        /// <summary>
        /// Creates the child order of a recurring item for one billing cycle: one line for the item at the given price,
        /// the parent order's user and shipping method. Returns its order number.
        /// </summary>
        public static string AddRecurring(string host, int orderItemId, decimal price, string customField, string email,
                Address shippingAddress, Address billingAddress, CheckoutPaymentTypeEnum checkoutPaymentType, CreditCard creditCard,
                List<OrderTotal> orderTotals, int orderStatusId)
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddRecurring",
                orderItemId, price, customField, email,
                ConvertAddressValues(shippingAddress), ConvertAddressValues(billingAddress),
                (int)checkoutPaymentType, "Recurring",
                CheckoutPaymentType.IsCreditCardPayment(checkoutPaymentType) ? ConvertCreditCardValues(creditCard) : null,
                ConvertOrderTotalValues(orderTotals), orderStatusId);
            return database.ExecuteScalar(dbCommand).ToString();
        }

        /// <summary>
        /// Inserts an order built from supplied cart items rather than a stored cart, with the same
        /// IP, payment and card handling as the first Add, plus a custom field and status.
        /// </summary>
        public static string Add(string userName, string email, string shippingMethod, 
                Address shippingAddress, Address billingAddress, 
		        CheckoutPaymentTypeEnum checkoutPaymentType, CreditCard creditCard,
		        List<OrderTotal> orderTotals, List<CartItem> items, string customField, int orderStatusId)
        {

            string userHostAddress = HttpContext.Current.Request.UserHostAddress;

            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_AddByExternalData",
            userName, email, userHostAddress, shippingMethod,
	        ConvertAddressValues(shippingAddress), ConvertAddressValues(billingAddress),
		        (int)checkoutPaymentType, checkoutPaymentType.ToString(), CheckoutPaymentType.IsCreditCardPayment(checkoutPaymentType) ? ConvertCreditCardValues(creditCard) : null,
	        ConvertOrderTotalValues(orderTotals), ConvertCartItemValues(items), customField, orderStatusId);
            object id = database.ExecuteScalar(commandWrapper);

            return id.ToString();
        }

        /// <summary>
        /// Updates either the billing or the shipping address of an order, chosen by the flag, with
        /// the address fields passed one by one.
        /// </summary>
        public static void UpdateAddress(int orderId, bool isBillingAddress, Address address)
        {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_UpdateAddress",
                orderId, isBillingAddress, address.FirstName, address.LastName, address.CompanyName,
                address.Address1, address.Address2, address.City, address.State, address.Zipcode, address.CountryId,
                address.Phone, address.PhoneExt);
            database.ExecuteNonQuery(commandWrapper);
        }

        /// <summary>
        /// Reassigns the order with this number to the given user through one procedure.
        /// </summary>
        public static void MoveToUser(string orderNumber, string userName) {
            Database database = DBController.CreateDatabase();
            DbCommand commandWrapper = database.GetStoredProcCommand("RENBELIX_Order_MoveToUser",
                orderNumber, userName);
            database.ExecuteNonQuery(commandWrapper);
        }

        #region Write Helper

        /// <summary>
        /// Packs an address into one string of eleven semicolon-separated fields. Text goes through
        /// Utils.EscapeSeparators so embedded separators do not split fields, and optional company,
        /// second line and phone extension first pass through Utils.ToDBNullString.
        /// </summary>
        protected static string ConvertAddressValues(Address address)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Utils.EscapeSeparators(address.FirstName) + ";");
            sb.Append(Utils.EscapeSeparators(address.LastName) + ";");
            sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.CompanyName)) + ";");
            sb.Append(Utils.EscapeSeparators(address.Address1) + ";");
            sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.Address2)) + ";");
            sb.Append(Utils.EscapeSeparators(address.City) + ";");
            sb.Append(Utils.EscapeSeparators(address.State) + ";");
            sb.Append(Utils.EscapeSeparators(address.Zipcode) + ";");
            sb.Append(address.CountryId.ToString() + ";");
            sb.Append(Utils.EscapeSeparators(address.Phone) + ";");
            sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.PhoneExt)));

            return sb.ToString();
        }

        /// <summary>
        /// Packs the card into seven semicolon-separated fields, the number in its encrypted form;
        /// year, month, CVV2 and phone are appended without escaping, and the card type must be
        /// set.
        /// </summary>
        protected static string ConvertCreditCardValues(CreditCard creditCard)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Utils.EscapeSeparators(creditCard.EncryptedCardNumber) + ";");
            sb.Append(Utils.EscapeSeparators(creditCard.CardholderName) + ";");
            sb.Append(creditCard.ExpireYear + ";");
            sb.Append(creditCard.ExpireMonth + ";");
            sb.Append(creditCard.CVV2 + ";");
            sb.Append(creditCard.Phone + ";");
            sb.Append(creditCard.CreditCardType.CreditCardTypeId.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Writes each total as name;note;amount and joins totals with commas. The amount uses the
        /// invariant culture, so 10.5 is always written as "10.5", whatever the server's culture.
        /// </summary>
        protected static string ConvertOrderTotalValues(List<OrderTotal> orderTotals)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (OrderTotal ot in orderTotals) {
                if (first) {
                    first = false;
                } else {
                    sb.Append(",");
                }

                sb.Append(Utils.EscapeSeparators(ot.Name) + ";");
                sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(ot.Note)) + ";");

                sb.Append(ot.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes each cart item as SKU;attribute ids;quantity;custom field and joins items with
        /// commas; an empty list gives an empty string.
        /// </summary>
        protected static string ConvertCartItemValues(List<CartItem> items)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (CartItem i in items) {
                if (first) {
                    first = false;
                } else {
                    sb.Append(",");
                }

                sb.Append(Utils.EscapeSeparators(i.SKU) + ";");
                sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(i.AttributeValueIds)) + ";");
                sb.Append(i.Quantity.ToString() + ";");
                sb.Append(Utils.EscapeSeparators(Utils.ToDBNullString(i.CustomField)));
            }

            return sb.ToString();
        }

        #endregion

        #endregion
    }
}
