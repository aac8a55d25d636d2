/*
 * Parses the configured tax table into rate rows once, when Initialize runs, and keeps them in the
 * instance. GetTaxRate then checks each row's conditions against the location's fields and sums
 * the rates of the rows that match.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Linq;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Tax
{
    /// <summary>
    /// Takes tax rates from the table in its "taxTable" setting: rows separated by ";", each "name|rate|condition|...",
    /// where a condition tests the location's Country, State or Zipcode: "State=IL", "State!=IL" or "State=IL,IN".
    /// A location's rate is the sum of the rates of the rows whose conditions all hold.
    /// </summary>
    public class TableBasedTaxProvider : TaxProvider
    {
        /// <summary>
        /// Filled only by Initialize; before it runs, GetTaxRate sums an empty list and gives 0.
        /// </summary>
        private List<TableBasedTaxRate> taxRates = new List<TableBasedTaxRate>();

        public override void Initialize(string name, NameValueCollection config)
        {
            if (string.IsNullOrEmpty(name))
                name = "Table Based Tax Provider";

            // A missing or empty setting yields no rows, and a trailing ";" adds no row.
            // "IL|0.0625|State=IL" gives row "IL" with rate 0.0625 and one condition.
            foreach (string row in (config["taxTable"] ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = row.Split('|');
                List<Condition> conditions = fields.Skip(2).Select(field => ParseCondition(field)).ToList();
                taxRates.Add(new TableBasedTaxRate(fields[0].Trim(), conditions, decimal.Parse(fields[1], CultureInfo.InvariantCulture)));
            }

            base.Initialize(name, config);
        }

        public override decimal GetTaxRate(TaxLocation taxLocation)
        {
            // A row without conditions always applies, since TrueForAll on an empty list is true.
            return taxRates.Where(taxRate => taxRate.Conditions.TrueForAll(condition => condition.IsMet(GetValue(taxLocation, condition.Name))))
                           .Sum(taxRate => taxRate.Rate);
        }

        private static Condition ParseCondition(string text)
        {
            int equal = text.IndexOf('=');
            // The equal > 0 test keeps text[equal - 1] in range. For "State!=IL", equal is 6, so
            // the name is "State" and the value is "IL".
            bool notEqual = equal > 0 && text[equal - 1] == '!';
            string name = text.Substring(0, notEqual ? equal - 1 : equal).Trim();
            string value = text.Substring(equal + 1).Trim();
            return new Condition(name, notEqual ? ConditionOperator.NotEqual : ConditionOperator.Equal,
                                 value.Contains(",") ? ConditionValueType.List : ConditionValueType.Text, value);
        }

        /// <summary>
        /// Field names match case-insensitively, and an unknown name only fails here, when a rate
        /// is requested, not during Initialize.
        /// </summary>
        private static string GetValue(TaxLocation taxLocation, string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "country": return taxLocation.Country;
                case "state": return taxLocation.State;
                case "zipcode": return taxLocation.Zipcode;
            }
            throw new ConfigurationErrorsException(string.Format("'{0}' is not a tax location field.", name));
        }
    }
}
