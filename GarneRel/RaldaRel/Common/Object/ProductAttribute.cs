using System;
using System.Collections.Generic;
using System.Data;

namespace GarneRel.RaldaRel.Common.Object
{
    [Serializable]
    public class ProductAttribute : ILoadFromDataRow
    {
        /// <summary>
        /// Stays 0 unless LoadFromDataRow runs, because no constructor sets it.
        /// </summary>
        private int productAttributeId;
        private RENBELIXAttribute attribute;
        private List<ProductAttributeValue> values;

        public int ProductAttributeId
        {
            get { return productAttributeId; }
        }

        public RENBELIXAttribute Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        public List<ProductAttributeValue> Values
        {
            get { return values; }
            set { values = value; }
        }

        public ProductAttribute() { }

        public ProductAttribute(RENBELIXAttribute attribute, List<ProductAttributeValue> values)
        {
            this.attribute = attribute;
            this.values = values;
        }

        /// <summary>
        /// Load data from data row and its child/parent row.
        /// </summary>
        /// <param name="row">The data row.</param>
        /// <returns>True, if success.</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // The cast throws if the column is DBNull or not an int.
            productAttributeId = (int)row["productAttributeId"];

            // The DataSet must carry both relations used here. Loading fails with an exception
            // rather than leaving the attribute or values unset.
            if (row.Table.DataSet.Relations.Contains("productattribute_attribute"))
            {
                // Assumes at least one parent attribute row and takes the first.
                attribute = new RecordList<RENBELIXAttribute>(row.GetParentRows("productattribute_attribute"))[0];
            }
            else
            {
                throw new ApplicationException("Attribute data is expected when loading ProductAttribute.");
            }

            if (row.Table.DataSet.Relations.Contains("product_attributevalue"))
            {
                // Can be an empty list when the attribute has no value rows.
                values = new RecordList<ProductAttributeValue>(row.GetChildRows("product_attributevalue"));
            }
            else
            {
                throw new ApplicationException("ProductAttributeValue data is expected when loading ProductAttribute.");
            }

            return true;
        }

        /// <summary>
        /// Generates a list of <see cref="ProductAttributeValue"/> that are available for sale.
        /// </summary>
        /// <param name="showOutofStock">if set to <c>false</c>, product attribute values with quantity less than or equal to 0 will be filtered out.</param>
        /// <returns>The list of available <see cref="ProductAttributeValue"/></returns>
        public List<ProductAttributeValue> GetAvailableValues(bool showOutofStock)
        {
            List<ProductAttributeValue> availableValues = new List<ProductAttributeValue>();

            // values must be set, by constructor or LoadFromDataRow, since iterating null throws.
            foreach (ProductAttributeValue value in values)
            {
                // A null Quantity counts as unlimited and is always kept. With showOutofStock
                // false, a quantity of 0 or -2 is dropped and 5 is kept.
                if (showOutofStock || !(value.Quantity != null && value.Quantity.Value <= 0))
                {
                    availableValues.Add(value);
                }
            }

            return availableValues;
        }
    }
}
