/*
 * Describes a side box type with an id, a type string and a virtual path, all read-only once
 * loaded. GetAll converts the first result table of RENBELIX_SideBoxType_GetAll into an array
 * through RecordList.
 */
using System;
using System.Data.Common;
using System.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    public class SideBoxType : ILoadFromDataRow
    {
        private int sideBoxTypeId;
        private string type;
        private string virtualPath;

        public int SideBoxTypeId { get { return sideBoxTypeId; } }
        public string Type { get { return type; }}
        public string VirtualPath { get { return virtualPath; }}

        public SideBoxType()
        {
        }


        /// <summary>
        /// The direct casts mean a null or wrongly typed column throws rather than yielding false,
        /// so the method only ever returns true.
        /// </summary>
        public bool LoadFromDataRow(DataRow row)
        {
            sideBoxTypeId = (int)row["sideBoxTypeId"];
            type = (string)row["type"];
            virtualPath = (string)row["virtualPath"];
           
            return true;
        }


        public static SideBoxType[] GetAll()
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database database = DBController.CreateDatabase();

            DbCommand getSideBoxTypesCommand = database.GetStoredProcCommand("RENBELIX_SideBoxType_GetAll");
            DataSet dataSet = database.ExecuteDataSet(getSideBoxTypesCommand);

            RecordList<SideBoxType> list = new RecordList<SideBoxType>(dataSet.Tables[0]);
            return list.ToArray();
        }

    }
}
