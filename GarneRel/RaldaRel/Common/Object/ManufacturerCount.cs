/*
 * Builds a per-category manufacturer count from one data row, taking the manufacturer from that
 * row's parent through a relation in the same DataSet. LoadFromDataRow fills every field, so the
 * getters return defaults until it runs.
 */
using System;
using System.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    public class ManufacturerCount : ILoadFromDataRow
    {
        private int categoryId;
        private int count;
        private Manufacturer manufacturer;

        public int CategoryId
        {
            get { return categoryId; }
        }

        public int Count
        {
            get { return count; }
        }

        public Manufacturer Manufacturer
        {
            get { return manufacturer; }
        }

        public ManufacturerCount() { }

        public bool LoadFromDataRow(DataRow row)
        {
            categoryId = (int)row["categoryId"];
            count = (int)row["count"];

            if (row.Table.DataSet.Relations.Contains("manufacturer_manufacturer_count"))
            {
                // Only the first parent row is kept; if the relation is missing, the exception
                // comes after categoryId and count are already set.
                manufacturer = new RecordList<Manufacturer>(row.GetParentRows("manufacturer_manufacturer_count"))[0];
            }
            else
            {
                throw new ApplicationException("Manufacturer data is expected when loading ManufacturerCount.");
            }

            return true;
        }
    }
}
