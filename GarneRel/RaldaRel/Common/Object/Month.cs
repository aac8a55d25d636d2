namespace GarneRel.RaldaRel.Common.Object
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// Month in a year.
    /// </summary>
    public class Month
    {
        private string twoDigitals;

        /// <summary>
        /// Gets the month in 2 digtials.
        /// </summary>
        /// <value>
        /// The format is "01", "02".
        /// </value>
        public string TwoDigitals
        {
            get { return this.twoDigitals; }
        }

        /// <summary>
        /// Formats with at least two digits, so 1 becomes "01" and 12 stays "12". Values above 99
        /// keep all their digits.
        /// </summary>
        public Month(int monthOfYear)
        {
            this.twoDigitals = String.Format("{0:00}", monthOfYear);
        }

        /// <summary>
        /// Gets all the months in a year.
        /// </summary>
        /// <returns></returns>
        public static List<Month> GetMonthsInYear()
        {
            List<Month> monthList = new List<Month>();
            // Months run from 1 to 12 inclusive, giving "01" through "12" in order.
            for (int i = 1; i <= 12; i++)
            {
                monthList.Add(new Month(i));
            }

            return monthList;
        }
    }
}
