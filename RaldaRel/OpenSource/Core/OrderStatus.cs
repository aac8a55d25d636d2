using System.Data;

namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// An order's status (lookup row).
    /// </summary>
    public class OrderStatus : ILoadFromDataRow
    {
        private int statusId;
        private string name;

        public int StatusId
        {
            get { return statusId; }
        }

        public string Name
        {
            get { return name; }
        }

        public bool LoadFromDataRow(DataRow row)
        {
            // The id is read from orderStatusId, not statusId. Both columns must be non-null or
            // the casts throw.
            statusId = (int)row["orderStatusId"];
            name = (string)row["name"];
            return true;
        }
    }
}
