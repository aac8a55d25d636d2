/*
 * Holds one product's attribute together with its list of values, filled either through the
 * constructor or from a DataRow whose DataSet carries the parent and child relations.
 * LoadFromDataRow reads the id, takes the first parent attribute row and all child value rows, and
 * throws when either relation is absent. GetAvailableValues then filters the loaded values by
 * stock quantity.
 */
namespace RaldaRel.OpenSource.Core
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.Common;
    using System.Collections.Generic;
    
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// Product attribute class.
    /// </summary>
    [Serializable]
    public class ProductAttribute : ILoadFromDataRow
    {
        private Int32 productAttributeId;
        private RENBELIXAttribute attribute;
        private List<ProductAttributeValue> values;

        /// <summary>
        /// Product attribute ID.
        /// </summary>
        public Int32 ProductAttributeId
        {
            get
            {
                return this.productAttributeId;
            }
        }

        ///<summary>
        /// Attribute.
        ///</summary>
        public RENBELIXAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
            set 
            { 
                this.attribute = value;
            }
        }

        ///<summary>
        /// ProductAttributeValue.
        ///</summary>
        public List<ProductAttributeValue> Values
        {
            get
            {
                return this.values;
            }
            set
            {
                this.values = value;
            }

        }


        #region Constructors
        /// <summary>
        /// default constructor.
        /// </summary>
        public ProductAttribute() { }

        /// <summary>
        /// Costructor of ProductAttribute class.
        /// </summary>
        /// <param name="attribute">Product attribute.</param>
        /// <param name="values">Product attribute values.</param>
        public ProductAttribute(RENBELIXAttribute attribute, List<ProductAttributeValue> values)
        { 
            this.attribute = attribute;
            this.values = values;
            
        }
        #endregion

        /// <summary>
        /// Implementation of ILoadFromDataRow.LoadFromDataRow.
        /// </summary>
        /// <param name="row">DataRow</param>
        /// <returns>True for sucess and false all other cases.</returns>
        public bool LoadFromDataRow(DataRow row)
        {
            // The cast requires the column to hold a boxed Int32, so a DBNull or another numeric
            // type makes it throw.
            this.productAttributeId = (Int32)row["productAttributeId"];

            if (row.Table.DataSet.Relations.Contains("productattribute_attribute"))
            {
                // Only the first parent row is used as the attribute.
                this.attribute = new RecordList<RENBELIXAttribute>(row.GetParentRows("productattribute_attribute"))[0];                
            }
            else
            {
                throw new ApplicationException("Attribute data is expected when loading ProductAttribute.");
            }

            if (row.Table.DataSet.Relations.Contains("product_attributevalue"))
            {
                // A new list is built from all child rows, so Values is non-null after a
                // successful load.
                this.values = new RecordList<ProductAttributeValue>(row.GetChildRows("product_attributevalue"));
            }
            else
            { 
                throw new ApplicationException("ProductAttributeValue data is expected when loading ProductAttribute.");
            }      

            // Each failure path throws instead of returning false, so a returned value is always
            // true.
            return true;
        }

        /// <summary>
        /// Get list of available Values.
        /// </summary>
        /// <param name="showOutofStock">If also show out of stock ones.</param>
        /// <returns>List of ProductAttributeValue objects.</returns>
        public List<ProductAttributeValue> GetAvailableValues(bool showOutofStock)
        {

            // Results go to a new list, leaving Values unchanged; if Values was never set, the
            // foreach throws.
            List<ProductAttributeValue> valuelist = new List<ProductAttributeValue>();
            foreach (ProductAttributeValue value in this.values)
            {
                // A value is dropped only when out-of-stock ones are hidden and it has a quantity
                // of zero or less; for example, with showOutofStock false, a quantity of 0 is
                // skipped while a null quantity or 3 is kept.
                if (!(!showOutofStock && value.Quantity.HasValue && value.Quantity.Value <= 0))
                {
                    valuelist.Add(value);
                }
            }

            return valuelist;

        }
        
    }
}
