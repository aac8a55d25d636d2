/*
 * Builds year choices as four-digit strings, counting forward from the current year.
 */
namespace GarneRel.RaldaRel.Common.Object
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// Year.
    /// </summary>
    public class Year
    {
        private string yearIn4Digials;
        /// <summary>
        /// Gets the year in 4 digials.
        /// </summary>
        /// <value>
        /// The format is "2008", "2009", "2010".
        /// </value>
        public string YearIn4Digials
        {
            get { return this.yearIn4Digials; }
        }
        public Year(int year)
        {
            // Pads with zeros to at least four digits, so 987 becomes 0987, while longer years
            // keep every digit.
            this.yearIn4Digials = year.ToString("0000");
        }

        /// <summary>
        /// Defaults to ten years.
        /// </summary>
        public static List<Year> GetNextYears()
        {
            return GetNextYears(10);
        }

        /// <summary>
        /// If the current year is Y and count is 3, this gives Y, Y+1, Y+2; a count of zero or less
        /// gives an empty list.
        /// </summary>
        public static List<Year> GetNextYears(int count)
        {
            List<Year> yearList = new List<Year>();

            for (int i = DateTime.Now.Year; i < DateTime.Now.Year + count; i ++)
            {
                yearList.Add(new Year(i));
            }

            return yearList;
        }
    }
}
