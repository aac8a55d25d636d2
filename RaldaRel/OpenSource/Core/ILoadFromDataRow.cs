/*
 * Lets a type load itself from a DataRow and return a bool.
 */
using System.Data;
namespace RaldaRel.OpenSource.Core
{
    public interface ILoadFromDataRow
    {
        // Methods
        bool LoadFromDataRow(DataRow row);
    }
}
