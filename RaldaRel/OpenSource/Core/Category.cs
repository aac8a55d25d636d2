using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A store category; categories form a tree, and a category's full path joins the names from the top with "/".
    /// </summary>
    [Serializable]
    public class Category : ILoadFromDataRow
    {
        private int categoryId;
        private int? parentCategoryId;
        private string name;
        private string description;
        private string fullPath;
        private bool isFeatured;
        private int featuredSortOrder;
        private List<Category> subCategories;

        public int CategoryId
        {
            get { return categoryId; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Description
        {
            get { return description; }
        }

        public string FullPath
        {
            get { return fullPath; }
        }

        /// <summary>
        /// The full path with ":" between the names, as a bulk import names categories ("Apparel:Shirts").
        /// </summary>
        public string FullCategoryPath
        {
            get { return fullPath.Replace('/', ':'); }
        }

        /// <summary>
        /// The full path of the parent category; empty for a top category.
        /// </summary>
        public string ParentFullPath
        {
            get
            {
                int slash = fullPath.LastIndexOf('/');
                return slash < 0 ? string.Empty : fullPath.Substring(0, slash);
            }
        }

        public bool IsFeatured
        {
            get { return isFeatured; }
        }

        public int FeaturedSortOrder
        {
            get { return featuredSortOrder; }
        }

        /// <summary>
        /// The child categories; null for a category loaded on its own.
        /// </summary>
        public List<Category> SubCategories
        {
            get { return subCategories; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            categoryId = (int)row["categoryId"];
            parentCategoryId = DBHelper.ToNullableInt(row["parentCategoryId"]);
            name = (string)row["name"];
            description = row["description"] as string;
            fullPath = (string)row["fullPath"];
            isFeatured = (bool)row["isFeatured"];
            featuredSortOrder = (int)row["featuredSortOrder"];
            return true;
        }

        /// <summary>
        /// Gets the current site's top categories, each with its tree of subcategories.
        /// </summary>
        public static Category[] GetCategories()
        {
            Database db = DBController.CreateDatabase();
            DbCommand cmd = db.GetStoredProcCommand("RENBELIX_Category_GetAll");
            DataSet ds = db.ExecuteDataSet(cmd);
            SetCategoryRelations(ds, 0);
            RecordList<Category> all = new RecordList<Category>(ds.Tables[0]);
            Dictionary<int, Category> byId = new Dictionary<int, Category>();
            foreach (Category category in all)
            {
                category.subCategories = new List<Category>();
                byId.Add(category.categoryId, category);
            }
            List<Category> top = new List<Category>();
            foreach (Category category in all)
            {
                Category parent;
                if (category.parentCategoryId.HasValue && byId.TryGetValue(category.parentCategoryId.Value, out parent))
                    parent.subCategories.Add(category);
                else
                    top.Add(category);
            }
            return top.ToArray();
        }

        /// <summary>
        /// Gets every category of a site.
        /// </summary>
        public static List<Category> GetAllByHost(string host)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<Category>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_Category_GetAll")).Tables[0]);
        }

        public static Category GetCategory(string host, int categoryId)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<Category>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_Category_Get", categoryId)).Tables[0])[0];
        }

        /// <summary>
        /// Adds a category under a parent (a top category when null) and returns its id; the image and the values after
        /// the sort order are the caller's settings that this store keeps no field for, which are not stored.
        /// </summary>
        public static int Add(string host, int? parentCategoryId, string name, string description, int? imageId, int sortOrder, params object[] unstored)
        {
            Database db = DBController.CreateDatabase(host);
            return Convert.ToInt32(db.ExecuteScalar(db.GetStoredProcCommand("RENBELIX_Category_Add", parentCategoryId, name, description, sortOrder)));
        }

        /// <summary>
        /// Counts again the active products of each category of a site, with those of its subcategories.
        /// </summary>
        public static void UpdateProductCount(string host)
        {
            Database db = DBController.CreateDatabase(host);
            db.ExecuteNonQuery(db.GetStoredProcCommand("RENBELIX_Category_UpdateProductCount"));
        }

        /// <summary>
        /// Names the category table of a result that starts at startTableIndex, when there is one.
        /// </summary>
        public static int SetCategoryRelations(DataSet ds, int startTableIndex)
        {
            if (startTableIndex < ds.Tables.Count)
                ds.Tables[startTableIndex++].TableName = "Category";
            return startTableIndex;
        }
    }
}
