namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Web;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Generic RecordList class.
    /// Wrapper for handling data in List using ILoadFromDataRow.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class RecordList<T> : List<T>
        where T : ILoadFromDataRow, new()
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordList&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="rows">The rows.</param>
        public RecordList(IEnumerable rows)
        {
            T loadItem;
            // Every item in rows must be a DataRow, because the foreach cast throws
            // InvalidCastException otherwise.
            foreach (DataRow row in rows)
            {
                loadItem = (null != default(T)) ? default(T) : new T();

                // Rows whose LoadFromDataRow returns false are skipped, so the list can be shorter
                // than rows.
                if (loadItem.LoadFromDataRow(row))
                    Add(loadItem);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordList&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="dt">The dt.</param>
        public RecordList(DataTable dt) : this(dt.Rows) { }
    }
}
