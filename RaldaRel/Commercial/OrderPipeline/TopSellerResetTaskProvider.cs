/*
 * Scheduled task that runs one stored procedure with no parameters against the host's database. A
 * failure propagates to TaskProvider, which tags it with the host.
 */
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class TopSellerResetTaskProvider : TaskProvider
    {
        private string sproc = "RENBELIX_Product_ActiveIndexUpdate";

        protected override void RunTask(string host, IConfigurationSource cfgSrc)
        {
            Database db = DBController.CreateDatabase(host);

            DbCommand dbCommand = db.GetStoredProcCommand(this.sproc);

            db.ExecuteNonQuery(dbCommand);
        }
    }
}
