using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Represents a user's shopping cart.
	/// </summary>
	public class Cart : ILoadFromDataRow
	{
		/// <summary>
		/// These fields are set only by LoadFromDataRow. On an instance made with the default
		/// constructor, cartItems stays null, and every total below needs a loaded cart.
		/// </summary>
		private int cartId;
		private string promoCodes;
		private List<CartItem> cartItems;

		/// <summary>
		/// Gets the cart ID.
		/// </summary>
		public int CartId { get { return cartId; } }

		/// <summary>
		/// Gets the promotion codes applied in this cart.
		/// </summary>
		public string PromoCodes { get { return promoCodes; } }

		/// <summary>
		/// Gets the list of cart items.
		/// </summary>
		public List<CartItem> CartItems { get { return cartItems; } }

		/// <summary>
		/// Gets the number of items in the cart.
		/// </summary>
		public int ItemsCount
		{
			get
			{
				// Counts units, not lines. Two items with quantities 2 and 3 give 5.
				int total = 0;
				foreach (CartItem item in cartItems)
				{
					total += item.Quantity;
				}
				return total;
			}
		}

		/// <summary>
		/// Gets the number of items of the cart that are in stock
		/// </summary>
		public int InstockItemsCount
		{
			get
			{
				int total = 0;
				foreach (CartItem item in cartItems)
				{
					total += item.InstockQuantity;
				}
				return total;
			}
		}

		/// <summary>
		/// Gets the subtotal of the cart.
		/// </summary>
		public decimal SubTotal
		{
			get
			{
				decimal total = 0.0M;
				foreach (CartItem item in cartItems)
				{
					// Each line adds Quantity times FinalPrice. For example, 3 units at 4.50 add
					// 13.50.
					total += item.Quantity * item.Product.FinalPrice;
				}
				return total;
			}
		}

		/// <summary>
		/// Gets the subtotal of in-stock items.
		/// </summary>
		public decimal InstockSubTotal
		{
			get
			{
				decimal total = 0.0M;
				foreach (CartItem item in cartItems)
				{
					// Uses InstockQuantity instead of Quantity, so units that are not in stock add
					// nothing.
					total += item.InstockQuantity * item.Product.FinalPrice;
				}
				return total;
			}
		}

		/// <summary>
		/// Gets the subtotal that can be taxed.
		/// </summary>
		public decimal TaxableSubTotal
		{
			get
			{
				decimal total = 0.0M;
				foreach (CartItem item in cartItems)
				{
					// Skips items whose tax type is exempt. When no item is exempt, the result
					// equals SubTotal.
					if (!item.Product.TaxType.IsExempt)
						total += item.Quantity * item.Product.FinalPrice;
				}
				return total;
			}
		}

		/// <summary>
		/// Gets a flag that indicates whether all products in the cart are downloable.
		/// </summary>
		public bool IsDownloadable
		{
			get
			{
				// An empty cart returns true, because no item fails the check.
				foreach (CartItem item in cartItems)
				{
					if (!item.Product.ShipType.IsDownloadable) { return false; }
				}
				return true;
			}
		}

		/// <summary>
		/// Initialize an instance of the Cart class.
		/// </summary>
		public Cart()
		{
		}

		/// <summary>
		/// Initialize this instance from a data row.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <returns>Ture if success. Otherwise returns false.</returns>
		public bool LoadFromDataRow(DataRow row)
		{
			cartId = (int)row["cartId"];
			promoCodes = row["promoCodes"] as string;

			// SetCartTableRelations adds this relation. Loading without it throws, so cartItems is
			// never left null after a successful load.
			if (row.Table.DataSet.Relations.Contains("cart_cartitem"))
			{
				cartItems = new RecordList<CartItem>(row.GetChildRows("cart_cartitem"));
			}
			else
			{
				throw new ApplicationException("CartItem data is expected when loading Cart.");
			}

			return true;
		}


		/// <summary>
		/// Checks if the cart is empty.
		/// </summary>
		/// <returns>True if the cart holds no items. Otherwise false.</returns>
		public bool IsEmpty()
		{
			// Goes by summed quantity, so a cart whose items all have quantity 0 counts as empty.
			return (this.ItemsCount == 0);
		}

		/// <summary>
		/// Check's if all items in cart are in stock.
		/// </summary>
		/// <returns>True if all is in stock. Otherwise false.</returns>
		public bool ValidateStock()
		{
			foreach (CartItem item in cartItems)
			{
				// Returns true for an empty cart.
				if (item.InstockQuantity < item.Quantity) return false;
			}
			return true;
		}

		/// <summary>
		/// Load cart for current user.
		/// </summary>
		/// <returns>A Cart instance.</returns>
		public static Cart Get()
		{
			return Cart.Get(Utils.GetUserName());
		}

		/// <summary>
		/// Load cart for a given user.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <returns>A Cart instance.</returns>
		public static Cart Get(string userName)
		{
			// Each user's cart is kept for the rest of the request under a key with the user name.
			// Needs a current HttpContext.
			Cart cart = (Cart)HttpContext.Current.Items["Cart" + userName];
			if (null == cart)
			{
				Database database = DBController.CreateDatabase();

				DataSet ds = database.ExecuteDataSet(
					"RENBELIX_Cart_Get"
					, userName
					);

				// add Parent Child relationship
				SetCartTableRelations(ds, 0);

				RecordList<Cart> carts = new RecordList<Cart>(ds.Tables["Cart"]);
				// Null when the procedure returns no cart row. A null is stored but not reused, so
				// each call for such a user queries again.
				cart = (carts.Count == 0) ? null : carts[0];

				HttpContext.Current.Items["Cart" + userName] = cart;
			}

			return cart;
		}

		/// <summary>
		/// Sets the relation between Cart table and items table.
		/// </summary>
		/// <param name="ds">Dataset to be set.</param>
		/// <param name="startTableIndex">Table index starting with 0.</param>
		public static void SetCartTableRelations(DataSet ds, int startTableIndex)
		{
			// Tables are named by position: cart at startTableIndex, items next, then the product
			// tables from the following index. Naming must come first, because the relations below
			// look tables up by name.
			int i = startTableIndex;
			// Name tables
			ds.Tables[i++].TableName = "Cart";
			ds.Tables[i++].TableName = "CartItem";
			Product.SetProductTableRelations(ds, i);

			// set relations
			ds.Relations.Add("cart_cartitem", ds.Tables["Cart"].Columns["cartId"], ds.Tables["CartItem"].Columns["cartId"]);
			// Product is the parent here, so each item reaches its product through GetParentRows.
			ds.Relations.Add("cartitem_product", ds.Tables["Product"].Columns["productId"], ds.Tables["CartItem"].Columns["productId"]);
		}

		/// <summary>
		/// Add a product with the specified attribute selelctions into cart.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="productId">Product ID.</param>
		/// <param name="attributeValueIds">A comma separated string of attribute value ids.</param>
		/// <param name="quantity">Quantity of product.</param>
		/// <returns>Cart item id.</returns>
		public static int AddItem(string userName, int productId, string attributeValueIds, int quantity)
		{
			return AddItem(userName, productId, attributeValueIds, quantity, null);
		}

		/// <summary>
		/// Add a product with the specified attribute selelctions into cart.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="productId">Product ID.</param>
		/// <param name="attributeValueIds">A comma separated string of attribute value ids.</param>
		/// <param name="quantity">Quantity of product.</param>
		/// <param name="customField">User inputed infomation for Gift Certificate.</param>
		/// <returns>Cart item id.</returns>
		public static int AddItem(string userName, int productId, string attributeValueIds, int quantity, string customField)
		{
			Database database = DBController.CreateDatabase();
			// A result that does not read as an integer makes int.Parse throw FormatException.
			int cartItemId = int.Parse(database.ExecuteScalar(
				"RENBELIX_Cart_AddItem"
				, userName
				, productId
				, attributeValueIds
				, quantity
				, customField
				).ToString());

			return cartItemId;
		}

		/// <summary>
		/// Delete a cart item.
		/// </summary>
		/// <param name="cartItemId">Cart item id.</param>
		public static void DeleteItem(int cartItemId)
		{
			Database database = DBController.CreateDatabase();
			database.ExecuteNonQuery(
				"RENBELIX_Cart_DeleteItem"
				, cartItemId
				);
		}

		/// <summary>
		/// Update multiple cart items.
		/// </summary>
		/// <param name="cartItemIdQuantity">Dictionary of cart_item_id and quantity pair, which are to be updated.</param>
		public static void UpdateItemQuantities(Dictionary<int, int> cartItemIdQuantity)
		{
			Database database = DBController.CreateDatabase();
			// All changes go in one database call, as a single string built by
			// ConvertToCartItemQuantityValues.
			database.ExecuteNonQuery(
				"RENBELIX_Cart_UpdateItems"
				, ConvertToCartItemQuantityValues(cartItemIdQuantity)
				);
		}

		/// <summary>
		/// Migrate anonymous user's cart to newly registered user.
		/// </summary>
		/// <param name="fromUserName">From user name.</param>
		/// <param name="toUserName">To user name.</param>
		public static void Migrate(string fromUserName, string toUserName)
		{
			Database database = DBController.CreateDatabase();
			database.ExecuteNonQuery(
				"RENBELIX_Cart_Migrate"
				, fromUserName
				, toUserName
				);
		}

		/// <summary>
		/// Delete all cart items in a user's cart.
		/// </summary>
		/// <param name="userName">User name.</param>
		public static void Clear(string userName)
		{
			// Issues one delete call per item. The cart cached for this request still lists the
			// deleted items afterwards.
			Cart cart = Get(userName);
			if (cart != null && null != cart.CartItems)
			{
				foreach (CartItem cartItem in cart.CartItems)
				{
					Cart.DeleteItem(cartItem.CartItemId);
				}
			}
		}

		/// <summary>
		/// Convert the Dictionary&lt;int,int&gt; to a string in format of "i1;q1[,i2;q2[,i3;q3...]]"
		/// </summary>
		/// <param name="cartItemIdQuantity">Dictionary to be converted.</param>
		/// <returns>String in the specified format.</returns>
		private static string ConvertToCartItemQuantityValues(Dictionary<int, int> cartItemIdQuantity)
		{
			// For example, {12: 2, 15: 1} gives "12;2,15;1", and an empty dictionary gives an
			// empty string. Pairs follow the dictionary's enumeration order.
			StringBuilder sb = new StringBuilder();

			bool isFirst = true; // flag to indicate whether current iteration is the first one


			foreach (int key in cartItemIdQuantity.Keys)
			{
				if (isFirst)
				{
					isFirst = false;
				}
				else
				{
					// every later one adds a comma separator before its pair
					sb.Append(',');
				}

				sb.Append(key).Append(';').Append(cartItemIdQuantity[key]);
			}

			return sb.ToString();
		}
	}
}
