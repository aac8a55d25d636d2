using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Represents an item in cart.
	/// </summary>
	public class CartItem : ILoadFromDataRow
	{
		private int cartItemId;
		private int quantity;
		private int instockQuantity;
		private string attributeValueIds;
		private string customField;

		private Product product;
		private List<ProductAttributeSelection> attributeSelections;
		private int? imageId;

		/// <summary>
		/// Gets cart item ID.
		/// </summary>
		public int CartItemId { get { return cartItemId; } }

		/// <summary>
		/// Gets a string of attribute value ids delimited by commas.
		/// </summary>
		public string AttributeValueIds { get { return attributeValueIds; } }

		/// <summary>
		/// Gets user inputed infomation for Gift Certificate.
		/// </summary>
		public string CustomField { get { return customField; } }

		/// <summary>
		/// Gets quantity of the product.
		/// </summary>
		public int Quantity { get { return quantity; } }

		/// <summary>
		/// Gets quantity of product in stock.
		/// </summary>
		public int InstockQuantity { get { return instockQuantity; } }

		/// <summary>
		/// Gets the price of one unit of the item.
		/// </summary>
		public decimal UnitPrice { get { return product.FinalPrice; } }

		/// <summary>
		/// Gets total cost of the item.
		/// </summary>
		public decimal TotalPrice { get { return quantity * product.FinalPrice; } }

		/// <summary>
		/// Gets or sets the product of the item.
		/// </summary>
		public Product Product { get { return product; } set { product = value; } }

		/// <summary>
		/// Gets a list of product attribute selections.
		/// </summary>
		public List<ProductAttributeSelection> AttributeSelections { get { return attributeSelections; } }

		/// <summary>
		/// Gets a text representation of attribute selections.
		/// </summary>
		public string AttributeSelectionsText
		{
			get
			{
				if (null != attributeSelections)
				{
					StringBuilder sb = new StringBuilder();
					foreach (ProductAttributeSelection selection in attributeSelections)
					{
						if (sb.Length > 0) sb.Append(", ");
						sb.AppendFormat("{0}: {1}", selection.Attribute.Name, selection.Value.Value);
					}
					return sb.ToString();
				}
				else return null;
			}
		}

		/// <summary>
		/// Gets the image id.
		/// </summary>
		public int? ImageId { get { return imageId; } }

		/// <summary>
		/// Gets SKU of the product.
		/// </summary>
		public string SKU { get { return sku; } }

		/// <summary>
		/// Set only by the parameter constructors. LoadFromDataRow leaves it null.
		/// </summary>
		private string sku = null;

		/// <summary>
		/// Initialize a new instance of CartItem class.
		/// </summary>
		public CartItem()
		{
		}

		/// <summary>
		/// Initialize a new instance of CartItem with parameters.
		/// </summary>
		/// <param name="sku">SKU of the product.</param>
		/// <param name="attributeValueIds">Comma separated value ids of product attribute values</param>
		/// <param name="quantity">Quantity of the product.</param>
		public CartItem(string sku, string attributeValueIds, int quantity)
			: this(sku, attributeValueIds, quantity, null)
		{
		}

		/// <summary>
		/// Initialize a new instance of CartItem with parameters.
		/// </summary>
		/// <param name="sku">SKU of the product.</param>
		/// <param name="attributeValueIds">Comma separated value ids of product attribute values</param>
		/// <param name="quantity">Quantity of the product.</param>
		/// <param name="customField">User inputed infomation for Gift Certificate.</param>
		public CartItem(string sku, string attributeValueIds, int quantity, string customField)
		{
			this.sku = sku;
			this.attributeValueIds = attributeValueIds;
			this.quantity = quantity;
			this.customField = customField;
		}

		/// <summary>
		/// Load a cart item from database based on the information on a DataRow.
		/// </summary>
		/// <param name="row">Data row where product data read from.</param>
		/// <returns>True if success. Otherwise returns false.</returns>
		/// <remarks> 
		/// This method assumes that the Product relation have been setup. Also
		/// the Product data in the related DataSet is the same as product in
		/// the cart. Because of that we still need to look up some information
		/// from Product database.</remarks>
		public bool LoadFromDataRow(DataRow row)
		{
			// Cast with (string), so a database null here throws InvalidCastException.
			cartItemId = (int)row["cartItemId"];
			attributeValueIds = (string)row["attributeValueIds"];
			quantity = (int)row["quantity"];
			customField = row["customField"] as string;

			// read product
			if (row.Table.DataSet.Relations.Contains("cartitem_product"))
			{
				// Takes the first parent product row of this item.
				product = new RecordList<Product>(row.GetParentRows("cartitem_product"))[0];
			}
			else
			{
				// Loading deletes the item from the database when the product relation is missing,
				// and the caller only sees false.
				Cart.DeleteItem(cartItemId);
				return false;
			}

			// Reset so that an item without attribute ids reports null selections.
			attributeSelections = null;
			// Read in product attributes values collection
			if (!string.IsNullOrEmpty(attributeValueIds))
			{
				// Create a dictionary of attribute_values -> product_attribute_values relation
				Dictionary<int, ProductAttributeSelection> productAttributeValues = new Dictionary<int, ProductAttributeSelection>();
				// Maps every value id the product offers to its selection. A value id listed twice
				// makes Dictionary.Add throw.
				foreach (ProductAttribute productAttribute in product.ProductAttributes)
				{
					foreach (ProductAttributeValue productAttributeValue in productAttribute.Values)
					{
						productAttributeValues.Add(productAttributeValue.ProductAttributeValueId,
							new ProductAttributeSelection(productAttribute.Attribute, productAttributeValue));
					}
				}

				attributeSelections = new List<ProductAttributeSelection>();
				// A piece that is not numeric, such as one from a trailing comma, makes int.Parse
				// throw FormatException.
				string[] selections = attributeValueIds.Split(',');
				foreach (string aid in selections)
				{
					ProductAttributeSelection selection = null;
					// Look up whether the attribute selection still exists in current product's attribute selections.
					if (productAttributeValues.TryGetValue(int.Parse(aid), out selection))
					{
						attributeSelections.Add(selection);
					}
					else
					{
						// A stored value the product no longer offers removes the item from the
						// cart, and the load returns false.
						Cart.DeleteItem(cartItemId);
						return false;
					}
				}
			}

			// instockQuantity
			List<int> attributeSelectionIds = new List<int>();
			// The ids are parsed again as integers for the stock lookup, keeping their stored
			// order.
			if (!string.IsNullOrEmpty(attributeValueIds))
				foreach (string attributeSelection in attributeValueIds.Split(','))
					attributeSelectionIds.Add(int.Parse(attributeSelection));
			// Passes the requested quantity and the chosen value ids to the product for the stock
			// count.
			instockQuantity = product.GetStockQuantity(quantity, attributeSelectionIds);

			// ImageId
			if (product.UseAttributeImageInCart && null != attributeSelections)
			{
				// The first selected value that has an image wins. If none has one, the product's
				// DefaultImageId is used.
				imageId = product.DefaultImageId;
				foreach (ProductAttributeSelection selection in attributeSelections)
				{
					if (selection.Value.ImageId.HasValue)
					{
						imageId = selection.Value.ImageId;
						break;
					}
				}
			}
			else
			{
				// Also used when the product uses attribute images but the item has no selections.
				imageId = product.DefaultImageId;
			}

			return true;
		}

		/// <summary>
		/// Loads a cart item from database based on cart_item_id.
		/// </summary>
		/// <param name="cartItemId">Cart item id.</param>
		/// <returns>A CartItem instance on success. Otherwise returns null.</returns>
		public static CartItem Load(int cartItemId)
		{
			Database database = DBController.CreateDatabase();
			DataSet ds = database.ExecuteDataSet(
				"RENBELIX_CartItem_Get"
				, cartItemId
				);
			// This result has no cart table. Items are at index 0, and the product tables start at
			// index 1.
			int i = 0;
			ds.Tables[i++].TableName = "CartItem";
			Product.SetProductTableRelations(ds, i);
			ds.Relations.Add("cartitem_product", ds.Tables["Product"].Columns["productId"], ds.Tables["CartItem"].Columns["productId"]);

			RecordList<CartItem> items = new RecordList<CartItem>(ds.Tables["CartItem"]);
			// Null when no item row is returned.
			if (items.Count > 0) return items[0]; else return null;
		}
	}
}
