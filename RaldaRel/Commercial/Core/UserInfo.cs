using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// What the store shows of a user: the alias, or the user name when none is set.
    /// </summary>
    public class UserInfo : ILoadFromDataRow
    {
        private string userAlias;

        public string UserAlias
        {
            get { return userAlias; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            userAlias = (string)row["userAlias"];
            return true;
        }

        public static UserInfo GetUserInfo(string host, int userId)
        {
            Database db = DBController.CreateDatabase(host);
            return new RecordList<UserInfo>(db.ExecuteDataSet(db.GetStoredProcCommand("RENBELIX_UserInfo_Get", userId)).Tables[0])[0];
        }
    }
}
