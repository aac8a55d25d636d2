/*
 * ProductReview holds one product review and provides static methods that read, add, update and
 * delete reviews through stored procedures. Every read passes the returned DataSet through
 * SetProductTableRelations, which names the review table and, when product tables follow it, links
 * them by productId. LoadFromDataRow then attaches the parent Product to each review through that
 * link. GetAll also reads a paging total from an output parameter and stores it in the current
 * HttpContext.Items. GetAllCount reads that total back, so it returns a real value only when
 * GetAll ran earlier in the same request with the same status and stock arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;

using Microsoft.Practices.EnterpriseLibrary.Data;
using GarneRel.RaldaRel;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// 商品点评对象，商品点评对象列表对商店目录和商店前台操作
    /// </summary>
    public class ProductReview : ILoadFromDataRow
    {
        private int productReviewId;
        private int productReviewStatusId;
        private int userId;
        private int rating;
        private string nickname;
        private string title;
        private string comments;
        private DateTime created;
        /// <summary>
        /// Stays null unless the loaded DataSet had the productreview_product relation, meaning the
        /// procedure returned product tables.
        /// </summary>
        private Product product;


        /// <summary>
        /// 点评ID
        /// </summary>
        public int ProductReviewId
        {
            get { return productReviewId; }
        }
        /// <summary>
        /// 点评状态ID
        /// </summary>
        public int ProductReviewStatusId
        {
            get { return productReviewStatusId; }
        }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserId
        {
            get { return userId; }
        }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string Nickname
        {
            get { return nickname; }
        }
        /// <summary>
        /// 点评标题
        /// </summary>
        public string Title
        {
            get { return title; }
        }
        /// <summary>
        /// 点评内容
        /// </summary>
        public string Comments
        {
            get { return comments; }
        }
        /// <summary>
        /// 评价
        /// </summary>
        public int Rating
        {
            get { return rating; }
        }
        /// <summary>
        /// 点评日期
        /// </summary>
        public DateTime Created
        {
            get { return created; }
        }
        /// <summary>
        /// 商品对象
        /// </summary>
        public Product Product
        {
            get { return product; }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ProductReview()
        { }


        /// <summary>
        /// 数据加载
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool LoadFromDataRow(DataRow row)
        {
            productReviewId = (int)row["productReviewId"];
            productReviewStatusId = (int)row["productReviewStatusId"];
            userId = (int)row["userId"];
            rating = (int)row["rating"];
            // Nickname and title use 'as string', so a DBNull becomes null. Comments, like the int
            // and DateTime fields, uses a hard cast, which throws InvalidCastException on DBNull.
            nickname = row["nickname"] as string;
            title = row["title"] as string;
            comments = (string)row["comments"];
            created = (DateTime)row["created"];

            // The relation exists only when SetProductTableRelations found more than one table, so
            // reviews loaded without product data keep product as null.
            if (row.Table.DataSet.Relations.Contains("productreview_product"))
                product = new RecordList<Product>(row.GetParentRows("productreview_product"))[0];
            return true;
        }

        #region GetByProductId

        /// <summary>
        /// 根据商品ID对商品对象的点评进行取值
        /// 通过存储过程直接对点评对象列表进行取值
        /// </summary>
        /// <param name="productId"></param>
        public static List<ProductReview> GetByProductId(int productId)
        {
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Product_Review_Get", productId));
            // Must run before the RecordList is built: it renames the first table to
            // ProductReview, which the next line looks up by name.
            SetProductTableRelations(ds);
            return new RecordList<ProductReview>(ds.Tables["ProductReview"]);
        }

        #endregion
        #region Get最近点评的商品

        /// <summary>
        /// 查找最近点评的商品
        /// </summary>
        /// <param name="categoryPath"></param>
        /// <param name="showOutofStock"></param>
        /// <returns></returns>
        public static ProductReview GetByCategoryPath(string categoryPath, bool? showOutofStock)
        {
            Database database = DBController.CreateDatabase();
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Product_Review_GetByCategory", categoryPath, showOutofStock));
            SetProductTableRelations(ds);
            List<ProductReview> productReviewList = new RecordList<ProductReview>(ds.Tables["ProductReview"]);

            // Only the first row of the result is returned. If the procedure returns no rows, the
            // method returns null.
            if (productReviewList != null
                && productReviewList.Count > 0)
                return productReviewList[0];
            else
                return null;
        }

        #endregion
        #region Add

        // Add
        /// <summary>
        /// 添加点评
        /// </summary>
        /// <param name="username"></param>
        /// <param name="productId"></param>
        /// <param name="title"></param>
        /// <param name="rating"></param>
        /// <param name="comments"></param>
        /// <param name="nickname"></param>
        /// <param name="created"></param>
        public static void Add(string username, int productId, string title, int rating, string comments, string nickname, DateTime created)
        {
            Database database = DBController.CreateDatabase();
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_Product_Review_Add", username, productId, title, rating, comments, nickname, created));
        }

        #endregion

        #region Update

        /// <summary>
        /// 更新点评
        /// </summary>
        /// <param name="productReviewId"></param>
        /// <param name="productReviewStatusId"></param>
        public static void Update(int productReviewId, int productReviewStatusId)
        {
            Database database = DBController.CreateDatabase();
            // Changes only the status. The overload below also rewrites title, rating, comments
            // and nickname.
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_Product_Review_UpdateStatus", productReviewId, productReviewStatusId));
        }
        /// <summary>
        /// 更新点评
        /// </summary>
        /// <param name="productReviewId"></param>
        /// <param name="rating"></param>
        /// <param name="productReviewStatusId"></param>
        /// <param name="title"></param>
        /// <param name="comments"></param>
        /// <param name="nickname"></param>
        public static void Update(int productReviewId, int productReviewStatusId, string title, int rating, string comments, string nickname)
        {
            Database database = DBController.CreateDatabase();
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_Product_Review_Update", productReviewId, productReviewStatusId, title, rating, comments, nickname));
        }


        #endregion

        #region Delete

        /// <summary>
        /// 删除点评
        /// </summary>
        /// <param name="productReviewId"></param>
        public static void Delete(int productReviewId)
        {
            Database database = DBController.CreateDatabase();
            database.ExecuteNonQuery(database.GetStoredProcCommand("RENBELIX_Product_Review_Delete", productReviewId));
        }

        #endregion

        #region GetAll

        /// <summary>
        /// 获取店铺目录内所有点评
        /// </summary>
        /// <param name="productReviewStatusId">点评状态ID；-1 表示显示所有点评</param>
        /// <param name="rowsPerPage">每页显示的产品数</param>
        /// <param name="rowIndex">当前的索引页</param>
        /// <param name="sortBy">排序条件</param>
        /// <param name="showOutofStock">是否显示缺货的商品</param>
        /// <returns>List</returns>
        public static List<ProductReview> GetAll(int productReviewStatusId, int rowsPerPage, int rowIndex, String sortBy, bool? showOutofStock)
        {
            // Parameters are added by name here, not by position as in the other methods, because
            // @orderBy and @asc are added only on some calls and @total is an output parameter.
            Database d = DBController.CreateDatabase();
            DbCommand c = d.GetStoredProcCommand("RENBELIX_Product_Review_GetAll");
            d.AddInParameter(c, "@productReviewStatusId", DbType.Int32, productReviewStatusId);
            d.AddInParameter(c, "@rowsPerPage", DbType.Int32, rowsPerPage);
            d.AddInParameter(c, "@rowIndex", DbType.Int32, rowIndex);
            // A null showOutofStock is passed as a null parameter value.
            d.AddInParameter(c, "@showOutofStock", DbType.Boolean, showOutofStock);

            // Splits an optional trailing " DESC" (5 characters) from sortBy. For example, "rating
            // DESC" becomes @orderBy "rating" with @asc false, and "rating" stays as it is with
            // @asc true. When sortBy is null or empty, neither parameter is added.
            if (!String.IsNullOrEmpty(sortBy))
            {
                bool asc = true;
                if (sortBy.EndsWith(" DESC"))
                {
                    sortBy = sortBy.Substring(0, sortBy.Length - 5);
                    asc = false;
                }

                d.AddInParameter(c, "@orderBy", DbType.String, sortBy);
                d.AddInParameter(c, "@asc", DbType.Boolean, asc);
            }

            // The output parameter is declared with size 4, the byte size of an Int32.
            d.AddOutParameter(c, "@total", DbType.Int32, 4);

            DataSet ds = d.ExecuteDataSet(c);
            // The output value can be read only after ExecuteDataSet has run the command.
            int totalItems = ((int)d.GetParameterValue(c, "@total"));

            SetProductTableRelations(ds);
            RecordList<ProductReview> prList = new RecordList<ProductReview>(ds.Tables["ProductReview"]);
            // The total is kept per request, keyed by status and stock flag, so GetAllCount can
            // read it later in the same request. Outside a web request, the total is discarded.
            if (null != System.Web.HttpContext.Current)
                System.Web.HttpContext.Current.Items[GetAllCountCacheKey(productReviewStatusId, showOutofStock)] = totalItems;

            return prList;
        }

        /// <summary>
        /// 获取当前描述查询的总数据条数
        /// 和当期查询描述绑定的
        /// </summary>
        /// <param name="productReviewStatusId">点评状态ID，-1 表示显示所有点评</param>
        /// <param name="showOutofStock">是否显示缺货商品</param>
        /// <returns>int</returns>
        public static int GetAllCount(int productReviewStatusId, bool? showOutofStock)
        {
            // Returns 0 when there is no HttpContext, or when no GetAll call with the same
            // productReviewStatusId and showOutofStock has stored a total in this request.
            int totalItems = 0;
            if (null != HttpContext.Current
                && null != HttpContext.Current.Items[GetAllCountCacheKey(productReviewStatusId, showOutofStock)])
                totalItems = (int)HttpContext.Current.Items[GetAllCountCacheKey(productReviewStatusId, showOutofStock)];

            return totalItems;
        }

        /// <summary>
        /// 查询条件
        /// 总数量key字符串
        /// </summary>
        /// <param name="productReviewStatusId"></param>
        /// <param name="showOutofStock"></param>
        /// <returns></returns>
        private static string GetAllCountCacheKey(int productReviewStatusId, bool? showOutofStock)
        {
            // For host h, status -1 and showOutofStock true, the key is "ReviewGetAll_h_-1_True".
            // With showOutofStock null, the last field formats as empty: "ReviewGetAll_h_-1_".
            // rowsPerPage and rowIndex are not part of the key, so different pages of one query
            // share one total.
            return string.Format("ReviewGetAll_{0}_{1}_{2}",
                SiteNavigation.GetHost(),
                productReviewStatusId,
                showOutofStock);
        }


        /// <summary>
        /// 查询dataset构造
        /// </summary>
        /// <param name="ds"></param>
        private static void SetProductTableRelations(DataSet ds)
        {
            // The first table is always the reviews. Tables from index 1 onward go to
            // Product.SetProductTableRelations, and the relation below then looks up a table named
            // Product, so that table must exist by then. DataRelationCollection.Add creates unique
            // and foreign-key constraints by default, so duplicate productIds in Product, or a
            // review productId with no matching product row, makes the Add throw.
            int i = 0;
            ds.Tables[i++].TableName = "ProductReview";
            if (ds.Tables.Count > i)
            {
                Product.SetProductTableRelations(ds, i);
                ds.Relations.Add("productreview_product",
                    ds.Tables["Product"].Columns["productId"],
                    ds.Tables["ProductReview"].Columns["productId"]);
            }
        }

        #endregion
    }
}
