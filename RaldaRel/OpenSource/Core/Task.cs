using System;


using System.Data.Common;


using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;


namespace RaldaRel.OpenSource.Core
{
    public class Task
    {

        public Task()
        {

        }


        /// <summary>
        /// Read last task execute time, if executed more than intervalInMiniute, insert current timestamp
        /// and return true, otherwise, return false;
        /// 
        /// This will ensure that a task only runs every intervalInMinute.
        /// </summary>
        /// <param name="taskName">name of task</param>
        /// <param name="intervalInMiniute">in minute, in case the task has to run every xx minute</param>
        public static bool IsScheduledToRun(
           string host,
           string taskName,
           int intervalInMiniute,
           DateTime? startAt)
        {

            Database dbController = DBController.CreateDatabase(host);
            Database database = dbController;
            DbCommand dbCommand = database.GetStoredProcCommand("RENBELIX_Task_IsScheduledToRun",
                taskName, intervalInMiniute, startAt);

            return Convert.ToBoolean(dbController.ExecuteScalar(dbCommand));
        }

    }

}
