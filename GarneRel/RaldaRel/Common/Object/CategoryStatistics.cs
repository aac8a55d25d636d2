using System;
using System.Data;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarneRel.RaldaRel.Common.Object
{
	/// <summary>
	/// Represents statistics for a category.
	/// </summary>
	public class CategoryStatistics : ILoadFromDataRow
	{
		private int productCount;
		private int productQuantity;

		/// <summary>
		/// Gets the number of products for the specified category.
		/// </summary>
		public int ProductCount { get { return productCount; } }

		/// <summary>
		/// Gets the sum of quantities of all products for the specified category.
		/// </summary>
		public int ProductQuantity { get { return productQuantity; } }

		/// <summary>
		/// Initialize an new instance of CategoryStatistics class.
		/// </summary>
		public CategoryStatistics()
		{
		}

		/// <summary>
		/// Load value of this instance from a DataRow.
		/// </summary>
		/// <param name="row">The DataRow to load from.</param>
		/// <returns>True if success. Otherwise returns false.</returns>
		public bool LoadFromDataRow(DataRow row)
		{
			// A database null in either column reads as 0, so a category with no matching rows
			// reports 0 rather than failing.
			this.productCount = (DBHelper.ToNullableInt(row["productCount"]) ?? 0);
			this.productQuantity = (DBHelper.ToNullableInt(row["productQuantity"]) ?? 0);

			return true;
		}

		/// <summary>
		/// Gets the statistics of a category specified by category id.
		/// </summary>
		/// <param name="categoryId">Category ID.</param>
		/// <returns>A CategoryStatictis instance. </returns>
		public static CategoryStatistics Get(int categoryId)
		{
			Database database = DBController.CreateDatabase();
			DataSet ds = database.ExecuteDataSet(
				"RENBELIX_Category_GetStatistics"
				, categoryId);

			// One statistics row is expected. An empty first table makes stats[0] throw instead of
			// returning null.
			RecordList<CategoryStatistics> stats = new RecordList<CategoryStatistics>(ds.Tables[0]);

			return stats[0];
		}
	}
}
