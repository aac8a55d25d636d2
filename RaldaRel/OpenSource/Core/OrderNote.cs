/*
 * Holds a single note attached to an order, with its id, text and creation time. Fields can only
 * be set by LoadFromDataRow, so an instance from the empty constructor keeps 0, null and
 * DateTime.MinValue until a row is loaded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace RaldaRel.OpenSource.Core {
    public class OrderNote : ILoadFromDataRow {
        private int orderNoteId;
        private string note;
        private DateTime created;
        public int OrderNoteId {
            get {
                return orderNoteId;
            }
        }
        public string Note {
            get {
                return note;
            }
        }
        public DateTime Created {
            get {
                return created;
            }
        }
        public OrderNote() {
        }
        /// <summary>
        /// The direct casts throw if a column is DBNull, for example a null note. No row yields
        /// false: a bad row throws instead.
        /// </summary>
        public bool LoadFromDataRow(DataRow row) {
            this.orderNoteId = (int)row["orderNoteId"];
            this.note = (string)row["note"];
            this.created = (DateTime)row["created"];
            return true;
        }
    }
}
