using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// An order of the commercial store, as the commercial pipeline steps take it.
    /// </summary>
    public class ComOrder : Order
    {
        /// <summary>
        /// Gets a site's orders in a status, as commercial orders.
        /// </summary>
        public new static List<ComOrder> GetByStatus(string host, int orderStatusId)
        {
            Database database = DBController.CreateDatabase(host);
            DataSet ds = database.ExecuteDataSet(database.GetStoredProcCommand("RENBELIX_Order_SearchByStatus", orderStatusId));
            SetOrderDBRelations(ds);
            return new RecordList<ComOrder>(ds.Tables[0]);
        }
    }
}
