/*
 * Runs three database maintenance stored procedures for a host in array order, then calls
 * CreditCard.CleanUp. An exception from any call stops the rest; TaskProvider adds the host to it
 * and rethrows.
 */
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class DailyCleanupTaskProvider: TaskProvider
    {
        /// <summary>
        /// Each procedure runs exactly as named here, with no parameters.
        /// </summary>
        string[] sprocs = new string[] {
            "dbo.RENBELIX_UserTrack_DailyCleanUp",
            "dbo.RENBELIX_Product_SortOrderDailyUpdate",
            "dbo.RENBELIX_Product_Populate_AlsoBought"
        };

        protected override void RunTask(string host, IConfigurationSource cfgSrc)
        {
            Database db = DBController.CreateDatabase(host);

            foreach (string sproc in this.sprocs)
            {
                DbCommand dbCommand = db.GetStoredProcCommand(sproc);
                db.ExecuteNonQuery(dbCommand);
            }

            CreditCard.CleanUp(host);
        }
    }
}
