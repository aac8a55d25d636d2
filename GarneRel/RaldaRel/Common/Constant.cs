/*
 * Groups the fixed values the store code shares into nested static classes by area: database, UI,
 * installation, cache, data relations, order pipeline, security and shipping. Most members are
 * const, and the compiler copies const values into each caller, so changing one means rebuilding
 * everything that uses it. The exception is the RENBELIX group, whose static readonly fields are
 * read from configuration when the class is first used.
 */
using System;
using System.Web;
using GarneRel.RaldaRel.Common.Configuration;
namespace GarneRel.RaldaRel.Common {
    /// <summary>
    /// 此为常量定义类，如果要修改此文件，你必须明白每个常量的意义。
    /// !!! 请不要轻易修改此文件 !!!
    /// </summary>
    public static class Constant {
        public static class DB {
            public const string RootConnectionStringName = "RENBELIXMaster";
            /// <summary>
            /// ListSeparator splits items within a list, and FieldSeparator splits fields.
            /// </summary>
            public const char ListSeparator = ',';
            public const char FieldSeparator = ';';
            public const string CategoryPathSeparator = ":";
            public const string NullString = "NULL";
            /// <summary>
            /// Int32.MaxValue acts as the upper bound of a price range with no ceiling.
            /// </summary>
            public const int MaxPriceRangeValue = Int32.MaxValue;
            /// <summary>
            /// The order status ids are not consecutive (1, 2, 7, 10, 18, 90, 99), so no status can
            /// be inferred from its neighbours.
            /// </summary>
            public const int OrderStatusOrderConfirmationEmail = 1;
            public const int OrderStatusCreditCardAuthorization = 2;
            public const int OrderStatusCompleteId = 7;
            public const int OrderStatusCanceledId = 90;
            public const int OrderStatusUnderReview = 99;
            public const int OrderStatusGoogleCheckoutAuthorization = 10;
            public const int OrderStatusPaypalStandardAwaitingPayment = 18;
            public const string AnonymousUsername = "Anonymous";
            /// <summary>
            /// These static readonly bounds give a minimum and maximum date that are much narrower
            /// than DateTime.MinValue and DateTime.MaxValue.
            /// </summary>
            public static readonly DateTime DBDateTimeMinValue = new DateTime(1900, 01, 01);
            public static readonly DateTime DBDateTimeMaxValue = new DateTime(2079, 06, 05);
        }
        public static class UI {
            public const string SelectAttributeFormat = "[Please Select {0}]";
            /// <summary>
            /// Taking the first 10 characters of "[Please Select {0}]" gives "[Please Se". This
            /// prefix is shared by every string formatted from SelectAttributeFormat, whatever
            /// attribute name fills {0}; for example, "[Please Select Size]" starts with it.
            /// </summary>
            public static readonly string SelectAttributeShortFormat = SelectAttributeFormat.Substring(0, 10);
            public const string HeaderParagraphName = "header";
            public const string FooterParagraphName = "footer";
            public const string CheckoutPolicyParagraphName = "checkoutPolicy";
            public const string ReturnPolicyParagraphName = "returnPolicy";
            public const string OrderCompleteParagraphName = "orderComplete";
            public const string ProductsHeaderParagraphName = "productsHeader";
            public const string OverrideThemeStypeSheetTemplateName = "Default.css";
            public const string OverrideThemeSkinTemplateName = "Default.skin";
            public const string ProductSummaryTemplateName = "ProductSummary";
            /// <summary>
            /// The array holds 18 color names. Because it is readonly only as a reference, any
            /// caller can still change its elements and alter them for every other user.
            /// </summary>
            public static readonly string[] ColorNames = new string[] {"Fore Color", "Background Color", "HyperLink Color", "HyperLink Hover Color", "Border Color", "Horizontal Rule Color", "Highlight Header Fore Color", "Section Header Background Color", "Accent Fore Color", "Accent Background Color", "Accent Background Gradient Start Color", "Accent Highlight Fore Color", "Accent Highlight Background Color", "Accent Highlight Background Gradient Start", "Button Text Color", "Button Gradient Start Color", "Button Gradient End Color", "Button Background Color"};
            public const int PageJumpCount = 3;
            public const string SessionKeyEnablePageEditor = "enablePageEditor";
            public const string ControlToken = "%%";
            public const int StaticCacheTimeout = 3;
            public const int NewItemTimespan = 60;
        }
        public static class RENBELIX {
            /// <summary>
            /// The values from here down to DBRootPath are compile-time constants. The static
            /// readonly fields after them come from configuration at run time.
            /// </summary>
            public const bool LogUnknownUserAgent = false;
            public const int HostMaxLength = 30;
            public const string HostName = "raldarel";
            public const string DBServer = "localhost";
            public const string WebServer = "localhost";
            public const string DBRootPath = @"c:\dbdata";
            /// <summary>
            /// These fields are read from the RENBELIX configuration section the first time Constant.RENBELIX
            /// is used. If reading them fails, the class cannot initialize, and every later use of
            /// Constant.RENBELIX fails too.
            /// </summary>
            public static readonly string ShadowServer = RENBELIXConfigurationSection.GetSection().RENBELIX.Get("ShadowServer").Value;
            public static readonly string RENBELIXWebRootPath = RENBELIXConfigurationSection.GetSection().RENBELIX.Get("RENBELIXWebRootPath").Value;
            /// <summary>
            /// FixedHostName is null when the RENBELIX collection has no "FixedHostName" entry. In
            /// that case Get is never called, so the missing key does not throw.
            /// </summary>
            public static readonly string FixedHostName = RENBELIXConfigurationSection.GetSection().RENBELIX.Contains("FixedHostName") ? RENBELIXConfigurationSection.GetSection().RENBELIX.Get("FixedHostName").Value : null;
            /// <summary>
            /// Static field initializers run in textual order, so this line must stay below
            /// FixedHostName or it would read null. It is true only for a non-empty value: an
            /// absent key or "" makes it false, while "shop" makes it true.
            /// </summary>
            public static readonly bool IsPublicEdition = !String.IsNullOrEmpty(FixedHostName);
        }
        public static class Cache {
            /// <summary>
            /// 1440 minutes is 24 hours.
            /// </summary>
            public const double expireInMinutes = 1440;
        }
        public static class DBRelation {
            /// <summary>
            /// Each DBRelation value is a relation name. Every place that refers to the same
            /// relation must use the same constant, so changing a value renames that relation for
            /// all of them.
            /// </summary>
            public const string USER_ADDRESS = "user_address";
            public const string COUNTRY_ADDRESS = "country_address";
            public const string PRODUCT_MANUFACTURER = "product_manufacturer";
            public const string PRODUCT_STATUS = "product_status";
            // product
            public const string PRODUCT_PRODUCTTYPE = "product_producttype";
            public const string PRODUCT_SHIPTYPE = "product_shiptype";
            public const string PRODUCT_SHIPESTIMATE = "product_shipestimate";
            public const string PRODUCT_TAXTYPE = "product_taxtype";
            public const string PRODUCT_MEASURE_WEIGHT = "product_weightmeasure";
            public const string PRODUCT_MEASURE_DIMENSION = "product_dimensionmeasure";
            public const string PRODUCT_IMAGE = "product_image";
            public const string PRODUCT_ATTRIBUTE = "product_attribute";
            public const string PRODUCTATTRIBUTE_ATTRIBUTE = "productattribute_attribute";
            public const string PRODUCT_ATTRIBUTEVALUE = "product_attributevalue";
            public const string ATTRIBUTE_SELECTIONTYPEDISPLAYCONTROL = "attribute_selectiontypedisplaycontrol";
            public const string SELECTIONTYPEDISPLAYCONTROL_SELECTIONTYPE = "selectiontypedisplaycontrol_selectiontype";
            public const string SELECTIONTYPEDISPLAYCONTROL_DISPLAYCONTROL = "selectiontypedisplaycontrol_displaycontrol";
            public const string PRODUCT_DESCRIPTOR = "product_descriptor";
            //category
            public const string CATEGORY_PRICERANGE_COUNT = "category_pricerange_count";
            public const string CATEGORY_MANUFACTURER_COUNT = "category_manufacturer_count";
            public const string MANUFACTURER_MANUFACTURER_COUNT = "manufacturer_manufacturer_count";
            // cart
            public const string CART_CARTITEM = "cart_cartitem";
            public const string CARTITEM_PRODUCT = "cartitem_product";
            //creditcard
            public const string CREDITCARD_CREDITCARDTYPE = "creditcard_creditcardtype";
            // order
            public const string ORDER_ORDERSTATUS = "order_orderstatus";
            public const string ORDER_ORDERTOTAL = "order_ordertotal";
            public const string ORDER_SHIPPINGADDRESS = "order_shippingAddress";
            public const string ORDER_BILLINGADDRESS = "order_billingAddress";
            public const string ORDER_CHECKOUTPAYMENTTYPE = "order_checkoutpaymenttype";
            public const string ORDER_ORDERITEM = "order_orderitem";
            public const string ORDER_ORDERNOTE = "order_ordernote";
            public const string ORDER_PAYMENTTRANSACTION = "order_paymenttransaction";
            public const string ORDER_CREDITCARD = "order_credit";
            // orderitem
            public const string ORDERITEM_SHIPTRACKING = "orderitem_shiptracking";
            public const string SHIPTRACKING_SHIPCARRIER = "shiptracking_shipcarrier";
            // Page
            public const string PAGE_PARAGRAPH = "page_paragraph";
            // Sidebox
            public const string SIDEBOX_SIDEBOXTYPE = "sidebox_sideboxtype";
            // UserOnline
            public const string USERONLINE_CART = "useronline_cart";
            // for productreview
            public const string PRODUCTREVIEW_PRODUCT = "productreview_product";
        }
        public static class OrderPipeline {
            /// <summary>
            /// This names the pipeline that recurring orders go through.
            /// </summary>
            public const string RecurringOrderPipeline = "Recurring";
        }
        public static class Security {
            public const string SymmetricInstance = "RijndaelManaged";
            public const string AdminRole = "Administrator";
            public const string UpgradePW = "UPGRADE_PASSWORD_PLACEHOLDER";
        }
        public static class Shipping {
            /// <summary>
            /// This is the shipping method name used for downloads and services.
            /// </summary>
            public const string DownloadMethodName = "Download/Service";
        }
    }
}
