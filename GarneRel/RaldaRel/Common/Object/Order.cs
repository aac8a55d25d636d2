/*
 * Holds one stored order, built from a multi-table DataSet returned by stored procedures, plus
 * static methods that read, create and update orders through those procedures. Each static reader
 * runs a procedure, calls SetOrderDBRelations to name the result tables and link them by
 * DataRelations, then passes the first table to RecordList<Order>. LoadFromDataRow reads one Order
 * row and follows those named relations to fill status, totals, addresses, payment type and, when
 * present, items, notes, transactions and card. Instance helpers use that loaded state to advance
 * the order through its configured pipeline, find payment transactions and fill template tokens,
 * including an HTML item table. Paged queries keep their total row count in HttpContext.Items, so
 * a count call later in the same request can return it without another query.
 */
namespace GarneRel.RaldaRel.Common.Object
{
    using System;
    using System.Collections.Generic;
	using System.Text;
	using System.IO;
	using System.Data;
	using System.Data.Common;
	using System.Web;
	using System.Web.UI;
	using System.Web.Security;
	using System.Collections.Specialized;
	using Microsoft.Practices.EnterpriseLibrary.Data;
    using GarneRel.RaldaRel.Common.Object;

    /// <summary>
    /// Apart from PaymentTransactions and CheckoutPaymentType, state is set only by
    /// LoadFromDataRow, so an Order made with the constructor has empty fields until it is loaded
    /// from a row.
    /// </summary>
    public class Order : ILoadFromDataRow
    {
		#region "Fields, Properties and Constructure"

        private int orderId;
        private int userId;
        /// <summary>
        /// Null when the row's parentOrderId converts to null through DBHelper.ToNullableInt; when
        /// it has a value, GetDetailHtml also prints each item's custom field.
        /// </summary>
        private int? parentOrderId;
        private string orderNumber;
        private string shippingMethod;
        private string email;
        private string userIp;
        private string specialInstructions;
        private string customField;
        /// <summary>
        /// Passed to OrderPipelineProcessor.GetConfiguredProcessors to choose which processor list
        /// applies to this order.
        /// </summary>
        private string orderPipeline;
        private DateTime created;
        private OrderStatus orderStatus;
		/// <summary>
		/// Child rows of order_ordertotal; always set after a successful load, because
		/// LoadFromDataRow throws when that relation is missing.
		/// </summary>
		private List<OrderTotal> orderTotals;
        private Address billingAddress;
        private Address shippingAddress;
        /// <summary>
        /// Stays null when the DataSet had no OrderItem table, as with results that end at the
        /// CheckoutPaymentType table.
        /// </summary>
        private List<OrderItem> orderItems;
        private List<OrderNote> orderNotes;
        private List<PaymentTransaction> paymentTransactions;
        private CheckoutPaymentType checkoutPaymentType;
        /// <summary>
        /// Only the first row of the order_credit relation is kept; null when there are no card
        /// rows.
        /// </summary>
        private CreditCard creditCard;
        /// <summary>
        /// Distinct trackings collected from the items; null when there are no items or no item has
        /// a tracking.
        /// </summary>
        private List<ShipTracking> shipTrackings;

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
        /// <summary>
        /// Only this property and CheckoutPaymentType have setters, so callers can replace them
        /// after loading; every other value comes from the loaded row.
        /// </summary>
        public List<PaymentTransaction> PaymentTransactions
        {
            get { return paymentTransactions; }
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

        public List<ShipTracking> ShipTrackings
        {
            get { return shipTrackings; }
        }

        /// <summary>
        /// Builds one "Carrier#: &lt;a&gt;number&lt;/a&gt;" link per tracking, opening in a new
        /// window, so two trackings give "C1#: &lt;a ...&gt;N1&lt;/a&gt;, &amp;nbsp;C2#: &lt;a
        /// ...&gt;N2&lt;/a&gt;".
        /// </summary>
        public string ShipTrackingsHtml
        {
            get
            {
                StringBuilder links = new StringBuilder();
                // No trackings, whether from no items or none shipped, yields an empty string
                // rather than null, so callers can insert it directly.
                if (null == shipTrackings) return String.Empty;
                foreach (ShipTracking shipTracking in shipTrackings)
                {
                    // The separator goes only between links, so there is no leading or trailing ",
                    // &nbsp;".
                    if (links.Length > 0) links.Append(", &nbsp;");
                    links.AppendFormat("{0}#: <a href=\"{1}\" target=\"_blank\">{2}</a>", shipTracking.Carrier.Name, shipTracking.TrackingUrl, shipTracking.TrackingNumber);
                }
                return links.ToString();
            }
        }

        /// <summary>
        /// The last OrderTotal is taken as the order's amount, so the order of the OrderTotal rows
        /// decides which figure this is; totals 90, 10 and 100 give 100, and an empty list gives 0.
        /// </summary>
        public decimal OrderTotalAmount
        {
            get { 
                return (0 == orderTotals.Count) ? 0 : OrderTotals[orderTotals.Count - 1].Amount;
            }
        }

        /// <summary>
        /// Counts units, not lines: two items with quantities 2 and 3 give 5; an order loaded
        /// without items gives 0.
        /// </summary>
        public int OrderItemCount
        {
            get 
            {
                int itemCount = 0;
                if (null != orderItems)
                {
                    foreach (OrderItem orderItem in orderItems)
                    {
                        itemCount += orderItem.Quantity;
                    }
                }
                return itemCount;
            }
        }

		public Order()
		{
		}

		#endregion

        /// <summary>
        /// Required columns use direct casts and throw on DBNull, optional text columns use "as
        /// string" and become null; the five required relations throw ApplicationException when
        /// missing, while items, notes, transactions and card are loaded only if their relation
        /// exists.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            // A DBNull in orderId, userId, created, orderNumber, shippingMethod, email or userIp
            // makes these casts throw InvalidCastException.
            orderId = (int)row["orderId"];
            userId = (int)row["userId"];
            created = (DateTime)row["created"];
            orderNumber = (string)row["orderNumber"];
            shippingMethod = (string)row["shippingMethod"];
            email = (string)row["email"];
            userIp = (string)row["userIp"];
            // "as string" turns DBNull into null, so these three fields may be null after loading.
            specialInstructions = row["specialInstructions"] as string;
            customField = row["customField"] as string;
            orderPipeline = row["orderPipeline"] as string;
            parentOrderId = DBHelper.ToNullableInt(row["parentOrderId"]);
            
            if (row.Table.DataSet.Relations.Contains("order_orderstatus")) {
                // Exactly one parent status row is expected; if the relation exists but no row
                // matches, indexing the empty list throws.
                orderStatus = (new RecordList<OrderStatus>(row.GetParentRows("order_orderstatus")))[0];
            }
            else {
                throw new ApplicationException("OrderStatus data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_ordertotal")) {
                // Totals are child rows, so an order may have several, in the row order the
                // OrderTotal table supplies.
                orderTotals = new RecordList<OrderTotal>(row.GetChildRows("order_ordertotal"));
            }
            else
            {
                throw new ApplicationException("ORDER_ORDERTOTAL data is expected when loading Order.");
            }

            if (row.Table.DataSet.Relations.Contains("order_shippingAddress")) {
                // Shipping and billing addresses both come from the single Address table, told
                // apart only by the relation used.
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
                checkoutPaymentType = (new RecordList<CheckoutPaymentType>(row.GetParentRows("order_checkoutpaymenttype")))[0];
            }
            else {
                throw new ApplicationException("CheckoutPaymentType data is expected when loading Order.");
            }

            // Items, notes, transactions and card are optional: SetOrderDBRelations adds these
            // relations only when the result has the extra tables.
            if (row.Table.DataSet.Relations.Contains("order_orderitem")) {
                orderItems = new RecordList<OrderItem>(row.GetChildRows("order_orderitem"));
            }

            if (row.Table.DataSet.Relations.Contains("order_ordernote")) {
                orderNotes = new RecordList<OrderNote>(row.GetChildRows("order_ordernote"));
            }

            if (row.Table.DataSet.Relations.Contains("order_paymenttransaction")) {
                paymentTransactions = new RecordList<PaymentTransaction>(row.GetChildRows("order_paymenttransaction"));
            }

            if (row.Table.DataSet.Relations.Contains("order_credit")) {
                List<CreditCard> cards= new RecordList<CreditCard>(row.GetChildRows("order_credit"));
                // Only the first card is kept, and only when at least one card row exists.
                if (cards != null && cards.Count > 0) creditCard = cards[0];
            }

            #region load OrderItem & ShipTracking relation
            // Several items can share one ShipTracking; keying on ShipTrackingId keeps each once,
            // so items with tracking ids 4, 4, 9 and none give the list [4, 9].
            if (null != orderItems)
            {
                shipTrackings = new List<ShipTracking>();
                Dictionary<int, bool> processedShipmentList = new Dictionary<int, bool>();
                foreach (OrderItem orderItem in orderItems)
                {
                    if (null != orderItem.ShipTracking && !processedShipmentList.ContainsKey(orderItem.ShipTracking.ShipTrackingId))
                    {
                        shipTrackings.Add(orderItem.ShipTracking);
                        processedShipmentList.Add(orderItem.ShipTracking.ShipTrackingId, true);
                    }
                }
                // An empty list becomes null, so ShipTrackings is null both when nothing has
                // shipped and when items were not loaded.
                if (0 == shipTrackings.Count) shipTrackings = null;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Returns the processors of this order's pipeline whose source status equals the current
        /// status and that are web-driven, in configured order; an empty list means no web action
        /// applies.
        /// </summary>
        public List<OrderPipelineProcessor> GetOrderPipelineActions()
        {
            List<OrderPipelineProcessor> actions = new List<OrderPipelineProcessor>();
            foreach (OrderPipelineProcessor pipelineProcessor in OrderPipelineProcessor.GetConfiguredProcessors(orderPipeline))
            {
                if (orderStatus.StatusId == pipelineProcessor.OrderStatusIdSource && pipelineProcessor.IsWebDriven) actions.Add(pipelineProcessor);
            }
            return actions;
        }

        /// <summary>
        /// Uses the current request's host to pick the processor configuration and database.
        /// </summary>
        public void SetToNextStatusInPipeline(string note)
        {
            SetToNextStatusInPipeline(SiteNavigation.GetHost(), note);
        }

        /// <summary>
        /// Walks the processors in configured order; after the one whose source status equals the
        /// current status, the first later one not bypassed supplies the new status. With source
        /// statuses 1, 2, 3, current status 1 and processor 2 bypassed, the order moves to 3.
        /// </summary>
        public void SetToNextStatusInPipeline(string host, string note)
        {
            int newStatusId = 7; // default status;
            bool currentStatusRecord = false;
            foreach (OrderPipelineProcessor pipelineProcessor in OrderPipelineProcessor.GetConfiguredProcessors(host, orderPipeline))
            {
                // The processor matching the current status is never a candidate itself, because
                // the flag is only set in the else branch.
                if (currentStatusRecord)
                {
                    if (!BypassShipping(pipelineProcessor) && !BypassAwaitingPaypalPaymentCleared(pipelineProcessor))
                    {
                        newStatusId = pipelineProcessor.OrderStatusIdSource;
                        break;
                    }
                }
                else if (orderStatus.StatusId == pipelineProcessor.OrderStatusIdSource)
                    currentStatusRecord = true;
            }
            // The new status is written to the database only; the in-memory orderStatus keeps its
            // old value.
            SetStatus(host, orderId, newStatusId, note);
        }

        /// <summary>
        /// True only for processors flagged IsDownloadBypass on orders whose shipping method is
        /// exactly "Download/Service", compared case-sensitively.
        /// </summary>
        private bool BypassShipping(OrderPipelineProcessor processor)
        {
            bool bypass = false;
            if (processor.IsDownloadBypass && shippingMethod == "Download/Service")
                bypass = true;
            return bypass;
        }

        /// <summary>
        /// Applies only to the processor whose id is 25; it is skipped when the last successful
        /// authorization's CVV field equals "Completed", and kept otherwise, including when there
        /// is no such transaction.
        /// </summary>
        private bool BypassAwaitingPaypalPaymentCleared(OrderPipelineProcessor processor)
        {
            if (25 == processor.OrderPipelineProcessorId)
            {
                PaymentTransaction paymentTransact = GetLastAuthorizationTransaction();
                if (null != paymentTransact)
                    return paymentTransact.CVV.Equals("Completed");
            }
            return false;
        }

        /// <summary>
        /// Scans from the end of the list, so the successful Authorize transaction at the highest
        /// index wins; null when transactions were not loaded or none match.
        /// </summary>
        public PaymentTransaction GetLastAuthorizationTransaction()
        {
            if (null == paymentTransactions) return null;
            for (int i = paymentTransactions.Count - 1; i >= 0; i--)
            {
                PaymentTransaction paymentTransaction = paymentTransactions[i];
                if (PaymentTransactionType.Authorize == paymentTransaction.PaymentTransactionType && paymentTransaction.Success) return paymentTransaction;
            }
            return null;
        }

        /// <summary>
        /// Same backward scan, accepting either Capture or Sale; failed transactions are ignored.
        /// </summary>
        public PaymentTransaction GetLastCaptureOrSaleTransaction()
        {
            if (null == paymentTransactions) return null;
            for (int i = paymentTransactions.Count - 1; i >= 0; i--)
            {
                PaymentTransaction paymentTransaction = paymentTransactions[i];
                if ((PaymentTransactionType.Capture == paymentTransaction.PaymentTransactionType || PaymentTransactionType.Sale == paymentTransaction.PaymentTransactionType) && paymentTransaction.Success) return paymentTransaction;
            }
            return null;
        }

        /// <summary>
        /// Adds template tokens keyed "Order.*"; NameValueCollection.Add appends to an existing
        /// key, so calling this twice on one collection gives each key two values.
        /// </summary>
        public void AddTokens(NameValueCollection tokens)
        {
            tokens.Add("Order.OrderNumber", OrderNumber);
            tokens.Add("Order.Email", Email);
            // CheckoutPaymentType, both addresses and their Country must be non-null here, or this
            // throws NullReferenceException.
            tokens.Add("Order.PaymentMethod", CheckoutPaymentType.Type);
            tokens.Add("Order.ShippingMethod", ShippingMethod);
            tokens.Add("Order.ShipTrackings", ShipTrackingsHtml);
            tokens.Add("Order.ShippingAddress.FirstName", ShippingAddress.FirstName);
            tokens.Add("Order.ShippingAddress.LastName", ShippingAddress.LastName);
            // Joins optional company, Address1 and optional Address2 with "<br />": CompanyName C,
            // Address1 A1 and empty Address2 give "C<br />A1".
            tokens.Add("Order.ShippingAddress.Address",
                (!string.IsNullOrEmpty(ShippingAddress.CompanyName) ? ShippingAddress.CompanyName + "<br />" : "") +
                ShippingAddress.Address1 +
                (!string.IsNullOrEmpty(ShippingAddress.Address2) ? "<br />" + ShippingAddress.Address2 : ""));
            tokens.Add("Order.ShippingAddress.City", ShippingAddress.City);
            tokens.Add("Order.ShippingAddress.State", ShippingAddress.State);
            tokens.Add("Order.ShippingAddress.Zipcode", ShippingAddress.Zipcode);
            tokens.Add("Order.ShippingAddress.Country", ShippingAddress.Country.Name);
            tokens.Add("Order.BillingAddress.FirstName", BillingAddress.FirstName);
            tokens.Add("Order.BillingAddress.LastName", BillingAddress.LastName);
            tokens.Add("Order.BillingAddress.Address",
                (!string.IsNullOrEmpty(BillingAddress.CompanyName) ? BillingAddress.CompanyName + "<br />" : "") +
                BillingAddress.Address1 + 
                (!string.IsNullOrEmpty(BillingAddress.Address2) ? "<br />" + BillingAddress.Address2 : ""));
            tokens.Add("Order.BillingAddress.City", BillingAddress.City);
            tokens.Add("Order.BillingAddress.State", BillingAddress.State);
            tokens.Add("Order.BillingAddress.Zipcode", BillingAddress.Zipcode);
            tokens.Add("Order.BillingAddress.Country", BillingAddress.Country.Name);
            // GetDetailHtml iterates orderItems, so an order loaded without item tables throws
            // here.
            tokens.Add("Order.DetailHtml", GetDetailHtml());
        }

        /// <summary>
        /// Writes a table with a fixed header row, one row per item and one row per OrderTotal;
        /// item and total text goes through WriteEncodedText, so it is HTML-encoded, while the
        /// header is written as raw markup.
        /// </summary>
        private string GetDetailHtml()
        {
            StringWriter writer = new StringWriter();
            HtmlTextWriter html = new HtmlTextWriter(writer);
            html.WriteBeginTag("table");
            html.WriteAttribute("style", "width:100%;");
            html.Write(HtmlTextWriter.TagRightChar);
            html.Write("<tr><th style='text-align:left;'>Product Name</th><th style='text-align:left; width:100px;'>SKU</th><th style='text-align:left; width:100px;'>Unit Price</th><th style='text-align:left; width:50px;'>Qty.</th><th style='text-align:left; width:100px;'>Total Price</th></tr>");
            foreach (OrderItem orderItem in orderItems)
            {
                html.WriteFullBeginTag("tr");
                html.WriteFullBeginTag("td");
                html.WriteEncodedText(orderItem.ProductName);
                html.WriteBreak();
                // Attributes follow the product name after a line break: the first gets three
                // leading spaces, later ones a comma, giving "   Color: Red, Size: L" with bold
                // keys.
                if (null != orderItem.Attributes) {
                    bool isFirstAttribUI = true;
                    foreach (KeyValuePair<string, string> keyValuePair in orderItem.Attributes)
                    {
                        if (isFirstAttribUI)
                        {
                            html.WriteEncodedText("   ");
                            isFirstAttribUI = false;
                        }
                        else
                        {
                            html.WriteEncodedText(", ");
                        }
                        html.WriteFullBeginTag("b");
                        html.WriteEncodedText(keyValuePair.Key + ": ");
                        html.WriteEndTag("b");
                        html.WriteEncodedText(keyValuePair.Value);
                    }
                }
                // A non-empty custom field is printed as " Registration Code: X" for
                // RegistrationCodeAutoGen products; for other products it is printed only when the
                // order has a ParentOrderId.
                if (!string.IsNullOrEmpty(orderItem.CustomField))
                {
                    if (ProductTypeEnum.RegistrationCodeAutoGen == orderItem.ProductType)
                        html.WriteEncodedText(String.Format(" Registration Code: {0}", orderItem.CustomField));
                    else if (ParentOrderId.HasValue)
                        html.WriteEncodedText(orderItem.CustomField);
                }

                html.WriteEndTag("td");
                html.WriteFullBeginTag("td");
                html.WriteEncodedText(orderItem.SKU);
                html.WriteEndTag("td");
                html.WriteFullBeginTag("td");
                // "C" formats with the current culture's currency symbol and decimals.
                html.WriteEncodedText(orderItem.Price.ToString("C"));
                html.WriteEndTag("td");
                html.WriteFullBeginTag("td");
                html.WriteEncodedText(orderItem.Quantity.ToString());
                html.WriteEndTag("td");
                html.WriteFullBeginTag("td");
                html.WriteEncodedText(orderItem.TotalPrice.ToString("C"));
                html.WriteEndTag("td");
                html.WriteEndTag("tr");
            }

            // Each total spans the first four columns with a right-aligned bold label, so its
            // amount lines up under the Total Price column.
            foreach (OrderTotal orderTotal in orderTotals) {
                html.WriteFullBeginTag("tr");
                html.WriteBeginTag("td");
                html.WriteAttribute("colspan", "4");
                html.WriteAttribute("style", "text-align:right;font-weight:bold;");
                html.Write(HtmlTextWriter.TagRightChar);
                html.WriteEncodedText(orderTotal.Name + ": ");
                html.WriteEndTag("td");
                html.WriteFullBeginTag("td");
                html.WriteEncodedText(orderTotal.Amount.ToString("C"));
                html.WriteEndTag("td");
                html.WriteEndTag("tr");
            }
            html.WriteEndTag("table");
            return writer.ToString();
        }

        // ---------------------------------------------------------------------------
        // DB behavior
        // ---------------------------------------------------------------------------
        #region DB behavior

        public static Order Get(int orderId)
        {
            // Passes null as the user name argument when the current user is in the Administrator
            // role, and the current user's name otherwise.
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_Get",
                orderId,
                System.Web.Security.Roles.IsUserInRole("Administrator") ? null : Utils.GetUserName()));
            // Must run before RecordList so LoadFromDataRow finds the named relations it requires.
            SetOrderDBRelations(ds);
            List<Order> orders = new RecordList<Order>(ds.Tables[0]);
            // Only the first returned order is used; no rows gives null.
            if (null != orders && orders.Count > 0)
                return orders[0];
            else
                return null;
        }

        public static Order Get(string orderNumber)
        {
            // Passes null as the user name argument.
            return Get(orderNumber, null);
        }

        public static Order Get(string orderNumber, string userName)
        {
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_GetByOrderNumber",
                orderNumber, userName));
            SetOrderDBRelations(ds);
            List<Order> orders = new RecordList<Order>(ds.Tables[0]);
            if (null != orders && orders.Count > 0)
                return orders[0];
            else
                return null;
        }

        public static Order GetByCustomField(string customField)
        {
            // Returns only the first order whose custom field matches, or null when none does.
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_GetByCustomField",
                customField));
            SetOrderDBRelations(ds);
            List<Order> orders = new RecordList<Order>(ds.Tables[0]);
            if (null != orders && orders.Count > 0)
                return orders[0];
            else
                return null;
        }

        public static List<Order> Search(string keywords, DateTime from, DateTime to, int? orderStatusId, int rowsPerPage, int rowIndex, string sortBy)
        {
            Database database = DBController.CreateDatabase();
            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Order_Search");
            // Keywords are rewritten by Utils.ConvertToFullTextSearchString before being sent; the
            // raw keywords are still used for the cache key below.
            database.AddInParameter(cmd, "@keywords", DbType.String, Utils.ConvertToFullTextSearchString(keywords));
            database.AddInParameter(cmd, "@from", DbType.DateTime, from);
            database.AddInParameter(cmd, "@to", DbType.DateTime, to);
            database.AddInParameter(cmd, "@orderStatusId", DbType.Int32, orderStatusId);
            database.AddInParameter(cmd, "@rowsPerPage", DbType.Int32, rowsPerPage);
            database.AddInParameter(cmd, "@rowIndex", DbType.Int32, rowIndex);
            if (!string.IsNullOrEmpty(sortBy))
            {
                bool ascending = true;
                // The suffix test is case-sensitive: "created DESC" sends orderBy "created" with
                // asc false, while "created desc" is sent unchanged with asc true.
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    ascending = false;
                }
                database.AddInParameter(cmd, "@orderBy", DbType.String, sortBy);
                database.AddInParameter(cmd, "@asc", DbType.Boolean, ascending);
            }
            database.AddOutParameter(cmd, "@totalOrders", DbType.Int32, 4);
            DataSet ds = database.ExecuteDataSet(cmd);
            // The output value is read after ExecuteDataSet, once the procedure has run and filled
            // it.
            int totalOrders = (int)database.GetParameterValue(cmd, "@totalOrders");
            SetOrderDBRelations(ds);
            RecordList<Order> orders = new RecordList<Order>(ds.Tables[0]);
            // Outside a web request the count is not stored, and GetOrderCount then returns 0.
            if (null != HttpContext.Current)
                HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)] = totalOrders;
            return orders;
        }

        /// <summary>
        /// Returns the count saved by Search earlier in the same request for the same filters, or 0
        /// when Search has not run with them.
        /// </summary>
        public static int GetOrderCount(string keywords, DateTime from, DateTime to, int? orderStatusId)
        {
            int totalOrders = 0;
            // we use HttpContext as cache because GetOrderCount is used in SqlDataSource select count method
            if (null != HttpContext.Current && null != HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)])
                totalOrders = (int)HttpContext.Current.Items[GetOrderCountCacheKey(keywords, from, to, orderStatusId)];
            return totalOrders;
        }

        /// <summary>
        /// Includes the host and every filter but not paging or sort, so all pages of one search
        /// share a count; a null status formats as an empty segment.
        /// </summary>
        private static string GetOrderCountCacheKey(string keywords, DateTime from, DateTime to, int? orderStatusId)
        {
            return string.Format("OrderCount_{0}_{1}_{2}_{3}_{4}", SiteNavigation.GetHost(), keywords, from, to, orderStatusId);
        }

        /// <summary>
        /// Same paging, sort parsing and count caching as Search, filtered by user name instead of
        /// keywords, dates and status.
        /// </summary>
        public static List<Order> GetSummary(string userName, int rowsPerPage, int rowIndex, string sortBy)
        {
            Database database = DBController.CreateDatabase();
            DbCommand cmd = database.GetStoredProcCommand("RENBELIX_Order_GetSummary");
            database.AddInParameter(cmd, "@userName", DbType.String, userName);
            database.AddInParameter(cmd, "@rowsPerPage", DbType.Int32, rowsPerPage);
            database.AddInParameter(cmd, "@rowIndex", DbType.Int32, rowIndex);
            if (!string.IsNullOrEmpty(sortBy))
            {
                bool ascending = true;
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    ascending = false;
                }
                database.AddInParameter(cmd, "@orderBy", DbType.String, sortBy);
                database.AddInParameter(cmd, "@asc", DbType.Boolean, ascending);
            }
            database.AddOutParameter(cmd, "@totalOrders", DbType.Int32, 4);
            DataSet ds = database.ExecuteDataSet(cmd);
            int totalOrders = (int)database.GetParameterValue(cmd, "@totalOrders");
            SetOrderDBRelations(ds);
            RecordList<Order> orders = new RecordList<Order>(ds.Tables[0]);
            if (null != HttpContext.Current)
                HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)] = totalOrders;
            return orders;
        }

        /// <summary>
        /// Returns the count saved by GetSummary for this user in the same request, or 0.
        /// </summary>
        public static int GetSummaryOrderCount(string userName)
        {
            int totalOrders = 0;
            // we use HttpContext as cache because GetOrderCount is used in SqlDataSource select count method
            if (null != HttpContext.Current && null != HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)])
                totalOrders = (int)HttpContext.Current.Items[GetSummaryOrderCountCacheKey(userName)];
            return totalOrders;
        }

        private static string GetSummaryOrderCountCacheKey(string userName)
        {
            // The key holds only host and user name, so every page and sort order for one user
            // shares the count.
            return string.Format("SummaryOrderCount_{0}_{1}", SiteNavigation.GetHost(), userName);
        }

        /// <summary>
        /// The status ids are passed as one string argument; the whole result is returned, possibly
        /// as an empty list.
        /// </summary>
        public static List<Order> GetActiveOrders(DateTime from, DateTime to, string orderStatusIds)
        {
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_GetByDateRangeAndStatusList", from, to, orderStatusIds));
            SetOrderDBRelations(ds);
            return new RecordList<Order>(ds.Tables[0]);
        }

        /// <summary>
        /// Uses the database of the given host rather than the current request's host.
        /// </summary>
        public static List<Order> GetByStatus(string host, int orderStatusId)
        {
            Database database = DBController.CreateDatabase(host);
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_SearchByStatus", orderStatusId));
            SetOrderDBRelations(ds);
            return new RecordList<Order>(ds.Tables[0]);
        }

        /// <summary>
        /// Uses the current request's host to choose the database.
        /// </summary>
        public static void SetStatus(int orderId, int orderStatusId, string note)
        {
            SetStatus(SiteNavigation.GetHost(), orderId, orderStatusId, note);
        }

        public static void SetStatus(string host, int orderId, int orderStatusId, string note)
        {
            // The note is passed with the status change in a single procedure call.
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_SetStatus", orderId, orderStatusId, note);
            database.ExecuteNonQuery(dbCommand);
        }

        public static void AddNote(int orderId, string note)
        {
            // Passes null for the created argument, unlike the overload that takes an explicit
            // time.
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, null);
            database.ExecuteNonQuery(dbCommand);
        }

        public static void AddNote(int orderId, string note, DateTime created)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, created);
            database.ExecuteNonQuery(dbCommand);
        }

        public static void AddNote(string host, int orderId, string note)
        {
            // Same as the first overload but against the given host's database.
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddNote", orderId, note, null);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Loads the order through Get(orderId), so the Administrator check applies; a null order
        /// or an order loaded without items throws here.
        /// </summary>
        public static void Restock(int orderId)
        {
            Order order = Get(orderId);
            foreach (OrderItem item in order.OrderItems)
            {
                // Restocks item by item, one OrderItem.Restock call each.
                OrderItem.Restock(item.OrderItemId);
            }
        }

        /// <summary>
        /// Names the result tables by position, so the procedure's result-set order must match:
        /// Order, OrderStatus, OrderTotal, the Address tables, CheckoutPaymentType, then optionally
        /// OrderItem, ShipTracking, ShipCarrier, OrderNote, PaymentTransaction and the credit card
        /// tables.
        /// </summary>
        private static void SetOrderDBRelations(DataSet ds)
        {
            int i = 0;
            // Each i++ advances to the next result set, so inserting or removing a table shifts
            // every later name.
            ds.Tables[i++].TableName = "Order";
            ds.Tables[i++].TableName = "OrderStatus";
            ds.Tables[i++].TableName = "OrderTotal";
            // In each relation the first column is the parent; this Add overload also creates a
            // unique constraint on the parent column and a foreign key, so duplicate parent keys
            // or unmatched child values make it throw.
            ds.Relations.Add("order_orderstatus", ds.Tables["OrderStatus"].Columns["orderStatusId"], ds.Tables["Order"].Columns["orderStatusId"]);
            ds.Relations.Add("order_ordertotal", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderTotal"].Columns["orderId"]);

            // Address.SetTableRelations names its own tables and returns the index of the next
            // unnamed table.
            i = Address.SetTableRelations(ds, i);
            ds.Relations.Add("order_shippingAddress", ds.Tables["Address"].Columns["addressId"], ds.Tables["Order"].Columns["shippingAddressId"]);
            ds.Relations.Add("order_billingAddress", ds.Tables["Address"].Columns["addressId"], ds.Tables["Order"].Columns["billingAddressId"]);
            ds.Tables[i++].TableName = "CheckoutPaymentType";
            ds.Relations.Add("order_checkoutpaymenttype", ds.Tables["CheckoutPaymentType"].Columns["checkoutPaymentTypeId"], ds.Tables["Order"].Columns["checkoutPaymentTypeId"]);
            
            // The detail tables are handled only when the result has more tables; otherwise
            // LoadFromDataRow finds none of these relations and leaves items, notes, transactions
            // and card null.
            if (ds.Tables.Count > i)
            {
                ds.Tables[i++].TableName = "OrderItem";
                ds.Tables[i++].TableName = "ShipTracking";
                ds.Tables[i++].TableName = "ShipCarrier";
                ds.Tables[i++].TableName = "OrderNote";
                ds.Tables[i++].TableName = "PaymentTransaction";
                ds.Relations.Add("order_orderitem", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderItem"].Columns["orderId"]);
                // These two relations are not read by Order itself; they link items to trackings
                // and trackings to carriers.
                ds.Relations.Add("orderitem_shiptracking", ds.Tables["ShipTracking"].Columns["shipTrackingId"], ds.Tables["OrderItem"].Columns["shipTrackingId"]);
                ds.Relations.Add("shiptracking_shipcarrier", ds.Tables["ShipCarrier"].Columns["carrierId"], ds.Tables["ShipTracking"].Columns["carrierId"]);
                ds.Relations.Add("order_ordernote", ds.Tables["Order"].Columns["orderId"], ds.Tables["OrderNote"].Columns["orderId"]);
                ds.Relations.Add("order_paymenttransaction", ds.Tables["Order"].Columns["orderId"], ds.Tables["PaymentTransaction"].Columns["orderId"]);

                // CreditCard.SetCreditCardQueryDBRelations names the card tables and returns the
                // next index, after which the CreditCard table exists for order_credit.
                i = CreditCard.SetCreditCardQueryDBRelations(ds, i);
                ds.Relations.Add("order_credit", ds.Tables["Order"].Columns["orderId"], ds.Tables["CreditCard"].Columns["orderId"]);
            }
        }

        /// <summary>
        /// Creates an order for a member and returns the order number the procedure yields; the
        /// card string is built only for credit-card payments and null is sent otherwise.
        /// </summary>
        public static string Add(
            string userName, 
            decimal discountRate,
            string shippingMethod, 
            Address shippingAddress,
            CheckoutPaymentTypeEnum checkoutPaymentType,
            CreditCard creditCard,
            List<OrderTotal> orderTotals,
            int? orderStatusId)
        {
            // Membership.GetUser returns null for an unknown user, so this line then throws; the
            // IP is read from the current request, so a web context is required.
            string email = Membership.GetUser(userName).Email;
            string userIp = HttpContext.Current.Request.UserHostAddress;
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_Add",
                userName, email, userIp, discountRate, shippingMethod,
                ConvertAddressValues(shippingAddress), 
                (int)checkoutPaymentType, checkoutPaymentType.ToString(),
                checkoutPaymentType == CheckoutPaymentTypeEnum.CreditCard ? ConvertCreditCardValues(creditCard) : null,
                ConvertOrderTotalValues(orderTotals),
                orderStatusId);
            object orderNumber = database.ExecuteScalar(dbCommand);
            // A null scalar result makes ToString throw NullReferenceException.
            return orderNumber.ToString();
        }

        /// <summary>
        /// Variant that takes email, a separate billing address, cart items and a custom field
        /// directly instead of reading them from the membership user and request.
        /// </summary>
        public static string Add(
            string userName,
            string email,
            string shippingMethod,
            Address shippingAddress,
            Address billingAddress,
            CheckoutPaymentTypeEnum checkoutPaymentType,
            CreditCard creditCard,
            List<OrderTotal> orderTotals,
            List<CartItem> items,
            string customField,
            int orderStatusId)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddByExternalData",
                userName, email, shippingMethod,
                ConvertAddressValues(shippingAddress),
                ConvertAddressValues(billingAddress),
                (int)checkoutPaymentType, checkoutPaymentType.ToString(),
                checkoutPaymentType == CheckoutPaymentTypeEnum.CreditCard ? ConvertCreditCardValues(creditCard) : null,
                ConvertOrderTotalValues(orderTotals),
                ConvertCartItemValues(items),
                customField,
                orderStatusId);
            object orderNumber = database.ExecuteScalar(dbCommand);
            return orderNumber.ToString();
        }

        /// <summary>
        /// Creates an order from an existing order item on the given host's database; the
        /// payment-type name argument is always the literal "Recurring", not the enum name.
        /// </summary>
        public static string AddRecurring(
            string host,
            int orderItemId,
            decimal price,
            string customField,
            string email,
            string shippingMethod,
            Address shippingAddress,
            Address billingAddress,
            CheckoutPaymentTypeEnum checkoutPaymentType,
            CreditCard creditCard,
            List<OrderTotal> orderTotals,
            int orderStatusId
        )
        {
            Database database = DBController.CreateDatabase(host);
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddRecurring",
                orderItemId, price, customField, email, shippingMethod,
                ConvertAddressValues(shippingAddress),
                ConvertAddressValues(billingAddress),
                (int)checkoutPaymentType,
                "Recurring",
                checkoutPaymentType == CheckoutPaymentTypeEnum.CreditCard ? ConvertCreditCardValues(creditCard) : null,
                ConvertOrderTotalValues(orderTotals),
                orderStatusId);
            object orderNumber = database.ExecuteScalar(dbCommand);
            return orderNumber.ToString();
        }

        /// <summary>
        ///  This function is only for website migration
        /// </summary>
        public static string AddByMigration(string userName,
            string email, 
            string userIp,
            string orderNumber,
            DateTime orderPlaced,
            string shippingMethod,
            Address shippingAddress,
            CheckoutPaymentTypeEnum checkoutPaymentType,
            List<OrderTotal> orderTotals
        )
        {
            // Sends the caller's order number and placement date and no card or billing address;
            // the returned number is whatever the procedure yields.
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_AddByMigration",
                userName, email, userIp, orderNumber, orderPlaced, shippingMethod,
                ConvertAddressValues(shippingAddress),
                (int)checkoutPaymentType, checkoutPaymentType.ToString(),
                ConvertOrderTotalValues(orderTotals));
            object dbOrderNumber = database.ExecuteScalar(dbCommand);
            return dbOrderNumber.ToString();
        }

        /// <summary>
        /// The flag selects whether the billing or the shipping address is replaced; fields are
        /// sent as separate arguments, not as a joined string.
        /// </summary>
        public static void UpdateAddress(int orderId, bool isBillingAddress, Address address)
        {
            Database database = DBController.CreateDatabase();
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Order_UpdateAddress",
                 orderId,
                 isBillingAddress,
                 address.FirstName,
                 address.LastName,
                 address.CompanyName,
                 address.Address1,
                 address.Address2,
                 address.City,
                 address.State,
                 address.Zipcode,
                 address.CountryId,
                 address.Phone, 
                 address.PhoneExt);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        ///  Utility methods to convert order creation parameters to separated strings.
        /// </summary>
        private static string ConvertAddressValues(Address address)
        {
            // Joins eleven fields with ";" and no trailing separator, in a fixed order the
            // procedure must split the same way; text fields go through Utils.EscapeSeparators,
            // optional ones first through Utils.ToDBNullString.
            const string fieldSeparator = ";";
            StringBuilder result = new StringBuilder();
            result.Append(Utils.EscapeSeparators(address.FirstName) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.LastName) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.CompanyName)) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.Address1) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.Address2)) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.City) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.State) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.Zipcode) + fieldSeparator);
            // CountryId is numeric, so it is appended without escaping.
            result.Append(address.CountryId + fieldSeparator);
            result.Append(Utils.EscapeSeparators(address.Phone) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(address.PhoneExt)));
            return result.ToString();
        }

        private static string ConvertCreditCardValues(CreditCard creditCard) 
        {
            // Joins seven fields with ";": encrypted card number, cardholder name, expiry year,
            // expiry month, CVV2, phone and card type id.
            const string fieldSeparator = ";";
            StringBuilder result = new StringBuilder();
            result.Append(Utils.EscapeSeparators(creditCard.EncryptedCardNumber) + fieldSeparator);
            result.Append(Utils.EscapeSeparators(creditCard.CardholderName) + fieldSeparator);
            result.Append(creditCard.ExpireYear + fieldSeparator);
            result.Append(creditCard.ExpireMonth + fieldSeparator);
            result.Append(creditCard.CVV2 + fieldSeparator);
            result.Append(creditCard.Phone + fieldSeparator);
            result.Append(creditCard.CreditCardType.CreditCardTypeId);
            return result.ToString();
        }

        private static string ConvertOrderTotalValues(List<OrderTotal> orderTotals) 
        {
            // Rows are joined with "," and fields with ";", so two totals give
            // "Name1;Note1;90.50,Name2;Note2;10"; an empty list gives an empty string.
            const string rowSeparator = ",";
            const string fieldSeparator = ";";
            StringBuilder result = new StringBuilder();
            bool first = true;
            foreach (OrderTotal orderTotal in orderTotals)
            {
                if (first) { first = false; } else { result.Append(rowSeparator); }
                result.Append(Utils.EscapeSeparators(orderTotal.Name) + fieldSeparator);
                result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(orderTotal.Note)) + fieldSeparator);
                // The invariant culture keeps "." as the decimal point whatever the server
                // culture, so 90.50 never becomes "90,50" and clashes with the row separator.
                result.Append(orderTotal.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        /// <summary>
        /// Each cart item becomes "SKU;AttributeValueIds;Quantity;CustomField", rows joined with
        /// ","; the quantity is numeric and is not escaped.
        /// </summary>
        private static string ConvertCartItemValues(List<CartItem> items)
        {
            const string rowSeparator = ",";
            const string fieldSeparator = ";";
            StringBuilder result = new StringBuilder();
            bool first = true;
            foreach (CartItem item in items)
            {
                if (first) { first = false; } else { result.Append(rowSeparator); }
                result.Append(Utils.EscapeSeparators(item.SKU) + fieldSeparator);
                result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(item.AttributeValueIds)) + fieldSeparator);
                result.Append(item.Quantity + fieldSeparator);
                result.Append(Utils.EscapeSeparators(Utils.ToDBNullString(item.CustomField)));
            }
            return result.ToString();
        }
        #endregion
    }
}
