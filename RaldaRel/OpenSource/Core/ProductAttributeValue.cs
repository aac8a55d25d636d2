/*
 * Holds one value of a product attribute with its price adjustment and an optional quantity and
 * image id, filled either through the parameterised constructor or from a data row.
 */
using System;
using System.Data;

namespace RaldaRel.OpenSource.Core {
    /// <summary>
    /// Product Attribute Value.
    /// </summary>
    [Serializable]
    public class ProductAttributeValue : ILoadFromDataRow {
        private int productAttributeValueId;
        private string attributeValue;
        private decimal priceAdjustment;
        private int? quantity;
        private int? imageId;

        public int ProductAttributeValueId {
            get { return productAttributeValueId; }
        }

        public string Value {
            get { return attributeValue; }
            set { attributeValue = value; }
        }

        public decimal PriceAdjustment {
            get { return priceAdjustment; }
            set { priceAdjustment = value; }
        }

        public int? Quantity {
            get { return quantity; }
            set { quantity = value; }
        }

        public int? ImageId {
            get { return imageId; }
            set { imageId = value; }
        }

        public ProductAttributeValue() {
        }

        /// <summary>
        /// Only LoadFromDataRow sets the id and it has no setter, so a value built here keeps id 0.
        /// </summary>
        public ProductAttributeValue(int? imageId, string attributeValue, int? quantity, decimal priceAdjustment) {
            this.imageId = imageId;
            this.attributeValue = attributeValue;
            this.quantity = quantity;
            this.priceAdjustment = priceAdjustment;
        }

        public bool LoadFromDataRow(DataRow row) {
            productAttributeValueId = (int)row["productAttributeValueId"];
            attributeValue = (string)row["value"];
            // Only loading from a row rounds the price adjustment through Utils.Round; the
            // constructor and the setter store the value unchanged.
            priceAdjustment = Utils.Round((decimal)row["priceAdjustment"]);
            // Quantity and image id go through DBHelper.ToNullableInt into nullable fields, unlike
            // the id and value, which are cast directly.
            quantity = DBHelper.ToNullableInt(row["quantity"]);
            imageId = DBHelper.ToNullableInt(row["imageId"]);
            return true;
        }
    }
}
