/*
 * Routes listing, adding, updating and deleting of dimension measure units to the matching static
 * Measure methods, each call passing the same SprocName.
 */
namespace RaldaRel.OpenSource.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Dimension measure units.
    /// </summary>
    public class Measure_Dimension : Measure
    {
        /// <summary>
        /// Every method here hands this name to Measure, so changing it retargets all four
        /// operations at once.
        /// </summary>
        private const string SprocName = "Measure_Dimension";

        public static List<Measure> GetAll() 
        {
            return Measure.GetAll(SprocName);
        }

        public static int Add(string measureName, int sortOrder) 
        {
            return Measure.Add(SprocName, measureName, sortOrder);
        }

        public static void Update(int Id, string measureName, int sortOrder) 
        {
            Measure.Update(SprocName, Id, measureName, sortOrder);
        }

        public static void Delete(int Id) 
        {
            Measure.Delete(SprocName, Id);
        }
    }
}
