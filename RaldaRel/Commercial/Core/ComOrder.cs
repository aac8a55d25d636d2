using System.Collections.Generic;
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
            return GetByStatus<ComOrder>(host, orderStatusId);
        }
    }
}
