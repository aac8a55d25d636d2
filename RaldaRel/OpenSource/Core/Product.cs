/*
 * Loads catalog products from stored-procedure result sets and writes them back through other
 * procedures. Each read method runs a procedure and names the returned tables by position with
 * SetProductTableRelations. It then links those tables with relations and wraps the Product table
 * in a RecordList. LoadFromDataRow reads a row through those named relations and throws when a
 * required one is absent, so the relations must be added before rows are read. Add and Update take
 * form text and flatten images, descriptors, attributes and categories into comma and semicolon
 * separated strings, then pass everything by position to one procedure. Search stores its total
 * match count in the request's item bag, where GetProductCount reads it later in the same request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Read-only view of one product. LoadFromDataRow sets all state, reviews and categories are
	/// fetched on first access, and the static members do the database work.
	/// </summary>
	public class Product:ILoadFromDataRow
	{
		private int productId;
		private int sortOrder;
		private string sku;
		private string productName;
		private string shortDescription;
		private string manufacturerSKU;
		/// <summary>
		/// Compared with each loaded image's id to set that image's IsDefault flag; null leaves
		/// every image unflagged.
		/// </summary>
		private int? defaultImageId;
		/// <summary>
		/// Product-level stock count; when it has a value, GetStockQuantity uses it as an upper
		/// bound.
		/// </summary>
		private int? quantity;
		/// <summary>
		/// Optional prices that drive OurPrice, SaveAmount and SavePercentage; a sale price takes
		/// precedence over the retail price in each of them.
		/// </summary>
		private decimal? retailPrice;
		private decimal? salePrice;
		private decimal? cost;
		private decimal? weight;
		private decimal? height;
		private decimal? length;
		private decimal? width;
		/// <summary>
		/// Base price, the only price column that LoadFromDataRow casts directly, so that column
		/// must never be DBNull.
		/// </summary>
		private decimal price;
		private bool? showIfOutofStock;
		private DateTime timeCreated;

		/// <summary>
		/// Lookup objects taken from parent rows; LoadFromDataRow throws ApplicationException if
		/// the relation for any of them is missing.
		/// </summary>
		private Manufacturer manufacturer;
		private ProductStatus status;
		private ProductType productType;
		private ShipType shipType;
		private ShipEstimate shipEstimate;
		private TaxType taxType;
		/// <summary>
		/// These three stay null when the DataSet lacks the product_image, product_attribute or
		/// product_descriptor relation.
		/// </summary>
		private ProductImage[] images;
		private List<ProductAttribute> productAttributes;
		private List<ProductDescriptor> productDescriptors;
		private bool useAttributeImageInCart;

		/// <summary>
		/// Null when the relation exists but the product row has no matching parent row.
		/// </summary>
		private Measure weightMeasure=null;
		private Measure dimensionMeasure=null;
		/// <summary>
		/// Filled on the first GetCategories call and reused afterwards.
		/// </summary>
		private Category[] categories=null;
		
		public int ProductId
		{
			get
			{
				return productId;
			}
		}

		public string SKU
		{
			get
			{
				return sku;
			}
		}

		public string ProductName
		{
			get
			{
				return productName;
			}
		}

		public string ShortDescription
		{
			get
			{
				return shortDescription;
			}
		}

		public string ManufacturerSKU
		{
			get
			{
				return manufacturerSKU;
			}
		}

		public int? DefaultImageId
		{
			get
			{
				return defaultImageId;
			}
		}

		public int? Quantity
		{
			get
			{
				return quantity;
			}
		}

		public decimal? RetailPrice
		{
			get
			{
				return retailPrice;
			}
		}

		public decimal Price
		{
			get
			{
				return price;
			}
		}

		public decimal? SalePrice
		{
			get
			{
				return salePrice;
			}
		}

		public decimal? Cost
		{
			get
			{
				return cost;
			}
		}

		public decimal? Weight
		{
			get
			{
				return weight;
			}
		}

		public decimal? Height
		{
			get
			{
				return height;
			}
		}

		public decimal? Length
		{
			get
			{
				return length;
			}
		}

		public decimal? Width
		{
			get
			{
				return width;
			}
		}

		public int SortOrder
		{
			get
			{
				return sortOrder;
			}
		}

		public bool? ShowIfOutofStock
		{
			get
			{
				return showIfOutofStock;
			}
		}

		public DateTime TimeCreated
		{
			get
			{
				return timeCreated;
			}
		}

		public bool IsNew
		{
			get
			{
				// New for 60 days after creation, measured against local server time: created 59
				// days ago gives true, 61 days ago gives false.
				return (timeCreated + TimeSpan.FromDays((double)60)) > System.DateTime.Now;
			}
		}

		public Manufacturer Manufacturer
		{
			get
			{
				return manufacturer;
			}
		}

		public ProductStatus Status
		{
			get
			{
				return status;
			}
		}

		public ProductType ProductType
		{
			get
			{
				return productType;
			}
		}

		public ShipType ShipType
		{
			get
			{
				return shipType;
			}
		}

		public ShipEstimate ShipEstimate
		{
			get
			{
				return shipEstimate;
			}
		}

		public TaxType TaxType
		{
			get
			{
				return taxType;
			}
		}

		public Measure WeightMeasure
		{
			get
			{
				return weightMeasure;
			}
		}

		public Measure DimensionMeasure
		{
			get
			{
				return dimensionMeasure;
			}
		}

		public ProductImage[] Images
		{
			get
			{
				return images;
			}
		}

		public List<ProductAttribute> ProductAttributes
		{
			get
			{
				return productAttributes;
			}
		}

		public List<ProductDescriptor> ProductDescriptors
		{
			get
			{
				return productDescriptors;
			}
		}

		public bool UseAttributeImageInCart
		{
			get
			{
				return useAttributeImageInCart;
			}
		}

		private List<ProductReview> reviews=null;

		public List<ProductReview> Reviews
		{
			get
			{
				// Loaded on first read and kept; a null result from ProductReview.GetByProductId
				// leaves the field null, so the next read queries again.
				if (null == reviews)
				{
					reviews=ProductReview.GetByProductId(productId);
				}

				return reviews;
			}
		}

		#region Calculated Properties
		/// <summary>
		/// Price before any group discount: the sale price when set, otherwise the base price; the
		/// retail price never takes part.
		/// </summary>
		public decimal OurPrice
		{
			get
			{
				if(salePrice.HasValue)
					return salePrice.Value;
				else
					return price;
			}
		}

		/// <summary>
		/// Saving against the base price when on sale (price 100, sale 80 gives 20). Otherwise it
		/// is the saving of the base price against the retail price (retail 125, price 100 gives
		/// 25), or 0 when neither optional price is set.
		/// </summary>
		public decimal SaveAmount
		{
			get
			{
				if(salePrice.HasValue)
					return price-salePrice.Value;
				else if(retailPrice.HasValue)
					return retailPrice.Value-price;
				else
					return 0;
			}
		}

		/// <summary>
		/// Returns a fraction, not a percentage. On sale it is the saving divided by the base price
		/// (20/100 = 0.2), otherwise the saving divided by the retail price (25/125 = 0.2). Format
		/// it with a percent specifier to show 20%.
		/// </summary>
		public double SavePercentage
		{
			get
			{
				if(salePrice.HasValue)
					return ((double)SaveAmount)/((double)(double)price);
				else if(retailPrice.HasValue)
					return ((double)SaveAmount)/((double)(double)retailPrice.Value);
				else
					return 0;
			}
		}

		/// <summary>
		/// Members of a discount group get WebUtils.GetDiscountPrice applied to the base price,
		/// which ignores any sale price; everyone else pays OurPrice.
		/// </summary>
		public decimal FinalPrice
		{
			get
			{
				return WebUtils.IsDiscountGroup() ? WebUtils.GetDiscountPrice(price) : OurPrice;
			}
		}

		/// <summary>
		/// True as soon as any loaded attribute's Attribute is marked required; false when
		/// attributes were never loaded.
		/// </summary>
		public bool HasRequiredAttribute
		{
			get
			{
				if (null != productAttributes)
				{
					foreach (ProductAttribute tempPA in productAttributes)
					{
						if(tempPA.Attribute.IsRequired)
							return true;
					}
				}

				return false;
			}
		}
		#endregion

		#region Aliases
		/// <summary>
		/// These aliases dereference the lookup objects, so LoadFromDataRow must have filled them
		/// first.
		/// </summary>
		public int StatusId
		{
			get
			{
				return this.Status.StatusId;
			}
		}

		public int ShipTypeId
		{
			get
			{
				return this.ShipType.ShipTypeId;
			}
		}

		public int TaxTypeId
		{
			get
			{
				return this.TaxType.TaxTypeId;
			}
		}

		public int ProductTypeId
		{
			get
			{
				return this.ProductType.ProductTypeId;
			}
		}
		#endregion

		/// <summary>
		/// The constructor leaves every field at its default; LoadFromDataRow fills the instance.
		/// </summary>
		public Product()
		{}

		#region ILoadFromDataRow Members
		/// <summary>
		/// Reads one row of the table named Product in a DataSet prepared by
		/// SetProductTableRelations. Returns true on success; a missing required relation throws
		/// ApplicationException rather than returning false.
		/// </summary>
		public bool LoadFromDataRow(DataRow row)
		{
			// Direct casts need these columns to hold a non-null value of the exact type, since a
			// DBNull value throws InvalidCastException. Optional columns go through "as string" or
			// the DBHelper converters instead.
			this.productId=(int)row["productId"];
			this.sku=(string)row["sku"];
			this.productName=(string)row["productName"];
			this.shortDescription=row["shortDescription"] as string;
			this.manufacturerSKU=row["manufacturerSKU"] as string;
			this.defaultImageId=DBHelper.ToNullableInt(row["defaultImageId"]);
			this.quantity=DBHelper.ToNullableInt(row["quantity"]);
			this.retailPrice=DBHelper.ToNullableDecimal(row["retailPrice"]);
			this.price=(decimal)row["price"];
			this.salePrice=DBHelper.ToNullableDecimal(row["salePrice"]);
			this.cost=DBHelper.ToNullableDecimal(row["cost"]);
			this.weight=DBHelper.ToNullableDecimal(row["weight"]);
			this.height=DBHelper.ToNullableDecimal(row["height"]);
			this.length=DBHelper.ToNullableDecimal(row["length"]);
			this.width=DBHelper.ToNullableDecimal(row["width"]);
			this.sortOrder=(int)row["sortOrder"];
			this.timeCreated=(DateTime)row["timeCreated"];
			this.showIfOutofStock=DBHelper.ToNullableBoolean(row["showIfOutofStock"]);
			this.useAttributeImageInCart=(bool)row["useAttributeImageInCart"];
			// Each of these six lookups takes the first parent row found through its named
			// relation. Each throws ApplicationException when the relation was never added to the
			// DataSet.
			if(row.Table.DataSet.Relations.Contains("product_manufacturer"))
			{
				RecordList<Manufacturer> manufacturerList=new RecordList<Manufacturer>(row.GetParentRows("product_manufacturer"));
				this.manufacturer=manufacturerList[0];
			}
			else
			{
				throw new ApplicationException("Manufacturer data is expected when loading Product.");
			}
		
			if(row.Table.DataSet.Relations.Contains("product_status"))
			{
				RecordList<ProductStatus> statusList=new RecordList<ProductStatus>(row.GetParentRows("product_status"));
				this.status=statusList[0];
			}
			else
			{
				throw new ApplicationException("ProductStatus data is expected when loading Product.");
			}
		
			if(row.Table.DataSet.Relations.Contains("product_producttype"))
			{
				RecordList<ProductType> productTypeList=new RecordList<ProductType>(row.GetParentRows("product_producttype"));
				this.productType=productTypeList[0];
			}
			else
			{
				throw new ApplicationException("ProductType data is expected when loading Product.");
			}
		
			if(row.Table.DataSet.Relations.Contains("product_shiptype"))
			{
				RecordList<ShipType> shipTypeList=new RecordList<ShipType>(row.GetParentRows("product_shiptype"));
				this.shipType=shipTypeList[0];
			}
			else
			{
				throw new ApplicationException("ShipType data is expected when loading Product.");
			}

			if(row.Table.DataSet.Relations.Contains("product_shipestimate"))
			{
				RecordList<ShipEstimate> shipEstimateList=new RecordList<ShipEstimate>(row.GetParentRows("product_shipestimate"));
				this.shipEstimate=shipEstimateList[0];
			}
			else
			{
				throw new ApplicationException("ShipEstimate data is expected when loading Product.");
			}
			
			if(row.Table.DataSet.Relations.Contains("product_taxtype"))
			{
				RecordList<TaxType> taxTypeList=new RecordList<TaxType>(row.GetParentRows("product_taxtype"));
				this.taxType=taxTypeList[0];
			}
			else
			{
				throw new ApplicationException("TaxType data is expected when loading Product.");
			}

			// Unlike the six lookups above, the measures accept a product with no matching parent
			// row and leave the measure null; only a missing relation throws.
			if(row.Table.DataSet.Relations.Contains("product_weightmeasure"))
			{
				RecordList<Measure_Weight> measureList=new RecordList<Measure_Weight>(row.GetParentRows("product_weightmeasure"));
				if(null!=measureList && measureList.Count>0)
				{
					weightMeasure=(Measure)measureList[0];
				}
			}
			else
			{
				throw new ApplicationException("WeightMeasure data is expected when loading Product.");
			}

			if(row.Table.DataSet.Relations.Contains("product_dimensionmeasure"))
			{
				RecordList<Measure_Dimension> measureList=new RecordList<Measure_Dimension>(row.GetParentRows("product_dimensionmeasure"));
				if(null!=measureList && measureList.Count>0)
				{
					dimensionMeasure=(Measure)measureList[0];
				}
			}
			else
			{
				throw new ApplicationException("DimensionMeasure data is expected when loading Product.");
			}

			// Images, attributes and descriptors are optional: without their relation the field
			// stays null instead of throwing.
			if(row.Table.DataSet.Relations.Contains("product_image"))
			{
				DataRow[] imageRows=row.GetChildRows("product_image");
				List<ProductImage> imageList = new List<ProductImage>();
				foreach (DataRow imageRow in imageRows)
				{
					imageList.Add(new ProductImage((int)imageRow["imageId"],imageRow["imageTitle"] as string));
				}

				// The array and the list hold the same ProductImage objects, so flags set in the
				// loop below also show in the array.
				this.images=imageList.ToArray();

				foreach (ProductImage image in imageList)
				{
					// An int compared with an int? is true only when defaultImageId has a value
					// equal to the id; several images with that id would all be flagged.
					if(image.ImageId==this.defaultImageId)
					{
						image.IsDefault=true;
					}
				}
			}

			if(row.Table.DataSet.Relations.Contains("product_attribute"))
			{
				this.productAttributes=new RecordList<ProductAttribute>(row.GetChildRows("product_attribute"));
			}

			if(row.Table.DataSet.Relations.Contains("product_descriptor"))
			{
				this.productDescriptors =new RecordList<ProductDescriptor>(row.GetChildRows("product_descriptor"));
			}

			return true;
		}
		#endregion

		/// <summary>
		/// The first call queries by SKU and the array is reused afterwards, so this instance does
		/// not see later category changes.
		/// </summary>
		public Category[] GetCategories()
		{
			if(null==categories)
			{
				categories=GetCategories(sku);
			}

			return categories;
		}
			
		/// <summary>
		/// Adds five Product.* entries for template substitution. NameValueCollection.Add appends
		/// to an existing key rather than replacing it, so calling this twice on one collection
		/// yields comma-joined values.
		/// </summary>
		public void AddTokens(NameValueCollection tokens)
		{
			tokens.Add("Product.ShortDescription",shortDescription);
			tokens.Add("Product.SKU",sku);
			tokens.Add("Product.Url",SiteNavigation.GetRewriterUrl("Product",sku));
			// The "C" format uses the current thread culture's currency.
			tokens.Add("Product.OurPrice",this.OurPrice.ToString("C"));
			// The image URL is made absolute and sized from the UI configuration's summary width
			// and height; a null defaultImageId is passed to FileController as it is.
			tokens.Add("Product.ImageUrl",SiteNavigation.ResolveAbsoluteUrl(false,FileController.GetImageUrl(this.defaultImageId,UIConfigurationSection.GetSection().ProductSummaryImageWidth,UIConfigurationSection.GetSection().ProductSummaryImageHeight)));
		}

		/// <summary>
		/// Runs against the current request's database and takes the first row without checking the
		/// count; Load(host, sku) is the overload that returns null when nothing matches.
		/// </summary>
		public static Product Load(int productId)
		{
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_GetDetailByProductId",productId);
			DataSet ds=db.ExecuteDataSet(cmd);
			SetProductTableRelations(ds);
			return new RecordList<Product>(ds.Tables["Product"])[0];
		}

		/// <summary>
		/// Looks up the SKU on the host of the current request.
		/// </summary>
		public static Product Load(string sku)
		{
			return Load(SiteNavigation.GetHost(),sku);
		}

		/// <summary>
		/// The host selects the database; returns null when no product has the SKU.
		/// </summary>
		public static Product Load(string host, string sku)
		{
			Database db=DBController.CreateDatabase(host);
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_GetDetailByProductSKU",sku);
			DataSet ds=db.ExecuteDataSet(cmd);
			SetProductTableRelations(ds);
			RecordList<Product> pList=new RecordList<Product>(ds.Tables["Product"]);
			if(null==pList || 0==pList.Count)
				return null;
			else
				return pList[0];
		}

		/// <summary>
		/// Fetches several products in one call, with the ids joined by Utils.ConvertIdsToString;
		/// rows come back in the order the procedure returns them.
		/// </summary>
		public static List<Product> Load(List<int> productIds)
		{
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_GetProducts",Utils.ConvertIdsToString(productIds));
			DataSet ds=db.ExecuteDataSet(cmd);
			SetProductTableRelations(ds);
			return new RecordList<Product>(ds.Tables["Product"]);
		}

		/// <summary>
		/// Key for the per-request total, built from host, category id and raw keywords: category 0
		/// and null keywords on host shop give ProductSearch_shop_0_. Search and GetProductCount
		/// must get the same category and keyword text to find the same entry.
		/// </summary>
		private static string GetProductCountCacheKey(int categoryId,string keywords)
		{
			return string.Format("ProductSearch_{0}_{1}_{2}",SiteNavigation.GetHost(),categoryId,keywords);
		}

		public static List<Product> Search(string keywords,bool showOutofStock)
		{
			return Search(0,keywords,50,0,null,showOutofStock);
		}

		public static List<Product> Search(int categoryId,string keywords,int productPerPage,int rowIndex,string sortBy)
		{
			return Search(categoryId,keywords,productPerPage,rowIndex,sortBy,null);
		}

		/// <summary>
		/// Pages with rowIndex and productPerPage; sortBy is a column text with an optional " DESC"
		/// suffix.
		/// </summary>
		public static List<Product> Search(int categoryId,string keywords,int productPerPage,int rowIndex,string sortBy, bool? showOutofStock)
		{
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_Search");
			// A category id of 0 or less leaves the parameter out, so every category is searched.
			if(0<categoryId) db.AddInParameter(cmd,"@categoryId",DbType.Int32,categoryId);
			// Keywords are rewritten by Utils.ConvertToFullTextSearchString before sending, while
			// the count key below still uses the original text.
			db.AddInParameter(cmd,"@keywords",DbType.String,Utils.ConvertToFullTextSearchString(keywords));
			db.AddInParameter(cmd,"@productsPerPage",DbType.Int32,productPerPage);
			db.AddInParameter(cmd,"@rowIndex",DbType.Int32,rowIndex);
			bool asc=true;
			if(!string.IsNullOrEmpty(sortBy))
			{
				// Strips the five-character " DESC" suffix: "productName DESC" sends "productName"
				// with @asc false. Without the suffix @asc stays true, and @asc is sent even when
				// @orderBy is not.
				if(sortBy.EndsWith(" DESC"))
				{
					sortBy=sortBy.Substring(0,sortBy.Length-5);
					asc=false;
				}
				db.AddInParameter(cmd,"@orderBy",DbType.String,sortBy);
			}
			
			db.AddInParameter(cmd,"@asc",DbType.Boolean,asc);
			db.AddInParameter(cmd,"@showOutofStock",DbType.Boolean,showOutofStock);
			// Output count of all matches, read after ExecuteDataSet has run the command.
			db.AddOutParameter(cmd,"@totalProducts",DbType.Int32,sizeof(int));
			
			DataSet ds=db.ExecuteDataSet(cmd);
			int total=(int)db.GetParameterValue(cmd,"@totalProducts");
			SetProductTableRelations(ds);
			// Outside a web request the count is dropped, and GetProductCount then returns 0.
			if(null!=HttpContext.Current)
				HttpContext.Current.Items[GetProductCountCacheKey(categoryId,keywords)]=total;
			return new RecordList<Product>(ds.Tables["Product"]);
		}

		/// <summary>
		/// The scalar result is turned to text and parsed, so the procedure must return a value
		/// whose ToString is an integer.
		/// </summary>
		public static int GetAllProductCount()
		{
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_AllProductCount");
			object num=db.ExecuteScalar(cmd);
			return int.Parse(num.ToString());
		}

		/// <summary>
		/// Only sees a count stored by Search earlier in the same request with the same category
		/// and keywords; otherwise returns 0.
		/// </summary>
		public static int GetProductCount(int categoryId,string keywords)
		{
			int total=0;
			if(HttpContext.Current!=null && null!=HttpContext.Current.Items[GetProductCountCacheKey(categoryId,keywords)])
				total=(int)HttpContext.Current.Items[GetProductCountCacheKey(categoryId,keywords)];
			
			return total;
		}

		/// <summary>
		/// Defaults the sort to FeaturedItem.
		/// </summary>
		public static List<Product> GetProducts(string categoryPath,int productPerPage,int rowIndex,string manufacturerFilter,decimal? priceFrom,decimal? priceTo,bool showOutofStock,out int totalNumber)
		{
			return GetProducts(categoryPath,productPerPage,rowIndex,ProductSortBy.FeaturedItem,manufacturerFilter,priceFrom,priceTo,showOutofStock,out totalNumber);
		}

		/// <summary>
		/// Uses the current request's host.
		/// </summary>
		public static List<Product> GetProducts(string categoryPath,int productPerPage,int rowIndex,ProductSortBy sortBy,string manufacturerFilter,decimal? priceFrom,decimal? priceTo,bool showOutofStock,out int totalNumber)
		{
			return GetProducts(SiteNavigation.GetHost(),categoryPath,productPerPage,rowIndex,sortBy,manufacturerFilter,priceFrom,priceTo,showOutofStock,out totalNumber);
		}

		public static List<Product> GetProducts(string host,string categoryPath,int productPerPage,int rowIndex,ProductSortBy sortBy,string manufacturerFilter,decimal? priceFrom,decimal? priceTo,bool showOutofStock,out int totalNumber)
		{
			totalNumber=0;
			Database db=DBController.CreateDatabase(host);
			DbCommand cmd=null;
			// Each sort choice maps to its own procedure. Descending adds @ASC as 0 (false);
			// ascending adds no @ASC parameter at all.
			switch (sortBy)
			{
				case ProductSortBy.FeaturedItem:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByCategoryPath_OrderByFeatured");
					break;
				case ProductSortBy.AlphabeticalAsc:
				case ProductSortBy.AlphabeticalDesc:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByCategoryPath_OrderByProductName");
					if(ProductSortBy.AlphabeticalDesc==sortBy) db.AddInParameter(cmd,"@ASC",DbType.Boolean,0);
					break;
				case ProductSortBy.PriceAesc:
				case ProductSortBy.PriceDesc:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByCategoryPath_OrderByPrice");
					if(ProductSortBy.PriceDesc==sortBy) db.AddInParameter(cmd,"@ASC",DbType.Boolean,0);
					break;
			}

			db.AddInParameter(cmd,"@CategoryPath",DbType.String,categoryPath);
			// showOutofStock is always a definite true or false here, unlike Search, where it can
			// be null.
			db.AddInParameter(cmd,"@showOutofStock",DbType.Boolean,showOutofStock);
			AddCommonParameters(db,cmd,productPerPage,rowIndex,manufacturerFilter,priceFrom,priceTo);

			DataSet ds=db.ExecuteDataSet(cmd);
			// @TotalProducts is the output declared by AddCommonParameters and is readable only
			// after the command has executed.
			totalNumber=(int)db.GetParameterValue(cmd,"@TotalProducts");
			SetProductTableRelations(ds);
			return new RecordList<Product>(ds.Tables["Product"]);
		}

		/// <summary>
		/// Same flow as the category-path overload, but selects by list type on the current
		/// request's database; listType is sent as its Int32 value.
		/// </summary>
		public static List<Product> GetProducts(ProductListType listType,int productPerPage,int rowIndex,ProductSortBy sortBy,string manufacturerFilter,decimal? priceFrom,decimal? priceTo,bool showOutofStock,out int totalNumber)
		{
			totalNumber=0;
			Database db=DBController.CreateDatabase();
			DbCommand cmd=null;
			switch (sortBy)
			{
				case ProductSortBy.FeaturedItem:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByListType_OrderByFeatured");
					break;
				case ProductSortBy.AlphabeticalAsc:
				case ProductSortBy.AlphabeticalDesc:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByListType_OrderByProductName");
					if(ProductSortBy.AlphabeticalDesc==sortBy) db.AddInParameter(cmd,"@ASC",DbType.Boolean,0);
					break;
				case ProductSortBy.PriceAesc:
				case ProductSortBy.PriceDesc:
					cmd=db.GetStoredProcCommand("RENBELIX_Product_GetByListType_OrderByPrice");
					if(ProductSortBy.PriceDesc==sortBy) db.AddInParameter(cmd,"@ASC",DbType.Boolean,0);
					break;
			}

			db.AddInParameter(cmd,"@listType",DbType.Int32,listType);
			db.AddInParameter(cmd,"@showOutofStock",DbType.Boolean,showOutofStock);
			
			AddCommonParameters(db,cmd,productPerPage,rowIndex,manufacturerFilter,priceFrom,priceTo);

			DataSet ds=db.ExecuteDataSet(cmd);
			totalNumber=(int)db.GetParameterValue(cmd,"@TotalProducts");
			SetProductTableRelations(ds);
			return new RecordList<Product>(ds.Tables["Product"]);
		}

		private static void AddCommonParameters(Database db,DbCommand cmd,int productPerPage,int rowIndex,string manufacturerFilter,decimal? priceFrom,decimal? priceTo)
		{
			db.AddInParameter(cmd,"@ProductsPerPage",DbType.Int32,productPerPage);
			db.AddInParameter(cmd,"@rowIndex",DbType.Int32,rowIndex);
			if(!string.IsNullOrEmpty(manufacturerFilter))
			{
				db.AddInParameter(cmd,"@Manufacturer",DbType.String,manufacturerFilter);
			}
			if(priceFrom.HasValue)
			{
				db.AddInParameter(cmd,"@PriceFrom",DbType.Currency,priceFrom);
			}
			if(priceTo.HasValue)
			{
				db.AddInParameter(cmd,"@PriceTo",DbType.Currency,priceTo);
			}
			db.AddOutParameter(cmd,"@TotalProducts",DbType.Int32,sizeof(int));
		}

		/// <summary>
		/// For result sets whose product tables start at index 0.
		/// </summary>
		private static void SetProductTableRelations(DataSet ds )
		{
			SetProductTableRelations(ds,0);
		}

		/// <summary>
		/// Names the result tables by position from startTableIndex, so the procedure's result sets
		/// must arrive in this order. The nine core tables are always required; tables after them
		/// are named only when the DataSet has more.
		/// </summary>
		public static void SetProductTableRelations(DataSet ds, int startTableIndex)
		{
			int tableIndex=startTableIndex;
			//Table[0]: Product
			ds.Tables[tableIndex++].TableName="Product";
			//Table[1]: Manufacturer
			ds.Tables[tableIndex++].TableName="Manufacturer";
			//Table[2]: Status
			ds.Tables[tableIndex++].TableName="Status";
			//Table[3]: ProductType
			ds.Tables[tableIndex++].TableName="ProductType";
			//Table[4]: ShipType
			ds.Tables[tableIndex++].TableName="ShipType";
			//Table[5]: ShipEstimate
			ds.Tables[tableIndex++].TableName="ShipEstimate";
			//Table[6]: TaxType
			ds.Tables[tableIndex++].TableName="TaxType";
			//Table[7]: Measure_Weight
			ds.Tables[tableIndex++].TableName="WeightMeasure";
			//Table[8]: Measure_Dimension
			ds.Tables[tableIndex++].TableName="DimensionMeasure";
			
			//If Table[9],[10],[11] are available: ProductImage, ProductAttribute, ProductAttributeValue
			ds.Relations.Add("product_manufacturer",ds.Tables["Manufacturer"].Columns["manufacturerId"],ds.Tables["Product"].Columns["manufacturerId"]);
			// Each relation makes a lookup table the parent of Product. This Add overload also
			// creates constraints, so lookup ids must be unique and each non-null product key must
			// match a lookup row.
			ds.Relations.Add("product_status",ds.Tables["Status"].Columns["statusId"],ds.Tables["Product"].Columns["statusId"]);
			ds.Relations.Add("product_producttype",ds.Tables["ProductType"].Columns["productTypeId"],ds.Tables["Product"].Columns["productTypeId"]);
			ds.Relations.Add("product_shiptype",ds.Tables["ShipType"].Columns["shipTypeId"],ds.Tables["Product"].Columns["shipTypeId"]);
			ds.Relations.Add("product_shipestimate",ds.Tables["ShipEstimate"].Columns["shipEstimateId"],ds.Tables["Product"].Columns["shipEstimateId"]);
			ds.Relations.Add("product_taxtype",ds.Tables["TaxType"].Columns["taxTypeId"],ds.Tables["Product"].Columns["taxTypeId"]);
			// The measures join on their Id column against weightMeasureId and dimensionMeasureId.
			ds.Relations.Add("product_weightmeasure",ds.Tables["WeightMeasure"].Columns["Id"],ds.Tables["Product"].Columns["weightMeasureId"]);
			ds.Relations.Add("product_dimensionmeasure",ds.Tables["DimensionMeasure"].Columns["Id"],ds.Tables["Product"].Columns["dimensionMeasureId"]);

			// When more tables follow, they must come as image, attribute, attribute value, then
			// the attribute tables named by RENBELIXAttribute, then descriptors.
			if(ds.Tables.Count>tableIndex)
			{
				//Table[9]: ProductImage
				ds.Tables[tableIndex++].TableName="ProductImage";
				//Table[10]: ProductAttribute
				ds.Tables[tableIndex++].TableName="ProductAttribute";
				//Table[11]: ProductAttributeValue
				ds.Tables[tableIndex++].TableName="ProductAttributeValue";

				// Product is the parent here, so GetChildRows in LoadFromDataRow returns a
				// product's images, attributes and descriptors.
				ds.Relations.Add("product_image",ds.Tables["Product"].Columns["productId"],ds.Tables["ProductImage"].Columns["productId"]);
				ds.Relations.Add("product_attribute",ds.Tables["Product"].Columns["productId"],ds.Tables["ProductAttribute"].Columns["productId"]);
				ds.Relations.Add("product_attributevalue",ds.Tables["ProductAttribute"].Columns["productAttributeId"],ds.Tables["ProductAttributeValue"].Columns["productAttributeId"]);
				
				//Attribute tables
				tableIndex=RENBELIXAttribute.SetAttributeTableRelations(ds,tableIndex);
				//ProductDescriptor
				ds.Tables[tableIndex++].TableName="ProductDescriptor";

				// The "Attribute" table is named by RENBELIXAttribute.SetAttributeTableRelations above,
				// so this relation must come after that call. ProductDescriptor must follow the
				// attribute tables.
				ds.Relations.Add("productattribute_attribute",ds.Tables["Attribute"].Columns["attributeId"],ds.Tables["ProductAttribute"].Columns["attributeId"]);
				ds.Relations.Add("product_descriptor",ds.Tables["Product"].Columns["productId"],ds.Tables["ProductDescriptor"].Columns["productId"]);
			}
		}

		/// <summary>
		/// Reads the categories linked to a SKU on the current request's database. Table 0 becomes
		/// the Category list once Category.SetCategoryRelations has prepared the DataSet.
		/// </summary>
		public static Category[] GetCategories(string sku)
		{
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Category_GetProductCategories",sku);
			DataSet ds=db.ExecuteDataSet(cmd);
			Category.SetCategoryRelations(ds,ds.Tables.Count);
			RecordList<Category> cList=new RecordList<Category>(ds.Tables[0]);
			return cList.ToArray();
		}

		/// <summary>
		/// Uses the current request's host and passes no unstored values.
		/// </summary>
		public static void Update(
			int productId, string productName, string sku, string shortDescription,
			string quantity, decimal price, string retailPrice, string salePrice, string cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, string weight, int? weightMeasureId,
			string length, string height, string width, int? dimensionMeasureId, string sortOrder, string timeCreated,
			string showIfOutofStock, ICollection<CategoryInformation> categories,
			ProductImage[] images, List<ProductDescriptor> descriptors, List<ProductAttribute> attributes)
		{
			Update(SiteNavigation.GetHost(), productId, productName, sku, shortDescription, quantity, price, retailPrice, salePrice, cost,
				manufacturerId, manufacturerSKU, statusId, productTypeId, shipTypeId, shipEstimateId, taxTypeId, weight, weightMeasureId,
				length, height, width, dimensionMeasureId, sortOrder, timeCreated, showIfOutofStock, categories, images, descriptors, attributes);
		}

		/// <summary>
		/// Converts form text. Empty descriptions and maker SKUs become null, and a sortOrder that
		/// does not convert becomes 0. Takes the site and, after the form fields, the values of a bulk import's
		/// columns that this store keeps no field for, which are not stored.
		/// </summary>
		public static void Update(string host,
			int productId, string productName, string sku, string shortDescription,
			string quantity, decimal price, string retailPrice, string salePrice, string cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, string weight, int? weightMeasureId,
			string length, string height, string width, int? dimensionMeasureId, string sortOrder, string timeCreated,
			string showIfOutofStock, ICollection<CategoryInformation> categories,
			ProductImage[] images, List<ProductDescriptor> descriptors, List<ProductAttribute> attributes, params string[] unstored)
		{
			// All collection conversions run before the database call, so an attribute with no
			// values throws here and nothing is written.
			string featuredCategoriesValues=ConvertFeaturedCategoriesValues(categories);
			int? defaultImageId;
			string imageIds, imageTitleValues;
			ConvertImageIdValues(images,out defaultImageId,out imageIds,out imageTitleValues);

			string descriptorTitleValues,descriptorDescriptionValues,isBulletedListValues;
			ConvertDescriptorValues(descriptors,out descriptorTitleValues,out descriptorDescriptionValues,out isBulletedListValues);

			string attributeValues=ConvertProductAttributeValues(attributes);

			// Numbers, the date and the flag go through Utils.ConvertNullableFromString as
			// nullable values.
			Update(host, productId,productName, sku,
						Utils.StringChangeEmptyToNull(shortDescription),
						Utils.ConvertNullableFromString<int?>(quantity),price,
						Utils.ConvertNullableFromString<decimal?>(retailPrice),
						Utils.ConvertNullableFromString<decimal?>(salePrice),
						Utils.ConvertNullableFromString<decimal?>(cost),
						manufacturerId,
						Utils.StringChangeEmptyToNull(manufacturerSKU),
						statusId, productTypeId,
						shipTypeId, shipEstimateId, taxTypeId,
						Utils.ConvertNullableFromString<decimal?>(weight),
						weightMeasureId,
						Utils.ConvertNullableFromString<decimal?>(length),
						Utils.ConvertNullableFromString<decimal?>(height),
						Utils.ConvertNullableFromString<decimal?>(width),
						dimensionMeasureId,
						Utils.ChangeBadConversionToDefault(sortOrder,0),
						Utils.ConvertNullableFromString<DateTime?>(timeCreated),
						Utils.ConvertNullableFromString<bool?>(showIfOutofStock),
						featuredCategoriesValues,
						defaultImageId,
						imageIds, imageTitleValues,
						descriptorTitleValues, descriptorDescriptionValues, isBulletedListValues,
						attributeValues);
		}

		/// <summary>
		/// Lowest-level update: sends typed values and the prepared strings and reads no result.
		/// </summary>
		public static void Update(string host,
			int productId, string productName, string sku, string shortDescription,
			int? quantity, decimal price, decimal? retailPrice, decimal? salePrice, decimal? cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, decimal? weight, int? weightMeasureId,
			decimal? length, decimal? height, decimal? width, int? dimensionMeasureId, int sortOrder, DateTime? timeCreated,
			bool? showIfOutofStock, string categoriesValues, int? defaultImageId,
			string imageIds, string imageTitleValues,
			string descriptorTitleValues, string descriptorDescriptionValues, string isBulletedListValues,
			string attributeValues)
		{
			Database db=DBController.CreateDatabase(host);
			// The values are matched to the procedure's parameters by position, so this argument
			// order must follow RENBELIX_Product_Update's parameter list.
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_Update",
				productId,productName, sku, shortDescription, quantity,price,retailPrice,salePrice,cost,
				manufacturerId,manufacturerSKU,statusId,productTypeId,
				shipTypeId,shipEstimateId,taxTypeId,weight,weightMeasureId,length,height,width,dimensionMeasureId,sortOrder,timeCreated,showIfOutofStock,
				categoriesValues,defaultImageId,imageIds,imageTitleValues,
				descriptorTitleValues,descriptorDescriptionValues,isBulletedListValues,
				attributeValues);
			db.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Uses the current request's host and returns the id from the host-aware overload.
		/// </summary>
		public static int Add(
			string productName, string sku, string shortDescription,
			string quantity, decimal price, string retailPrice, string salePrice, string cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, string weight, int? weightMeasureId,
			string length, string height, string width,int? dimensionMeasureId, string sortOrder, string timeCreated,
			string showIfOutofStock, ICollection<CategoryInformation> categories,
			ProductImage[] images, List<ProductDescriptor> descriptors,List<ProductAttribute> attributes)
		{
			return Add(SiteNavigation.GetHost(), productName, sku, shortDescription, quantity, price, retailPrice, salePrice, cost,
				manufacturerId, manufacturerSKU, statusId, productTypeId, shipTypeId, shipEstimateId, taxTypeId, weight, weightMeasureId,
				length, height, width, dimensionMeasureId, sortOrder, timeCreated, showIfOutofStock, categories, images, descriptors, attributes);
		}

		/// <summary>
		/// Converts form text the same way as Update, then returns the new product id. Takes the site and, after the
		/// form fields, the values of a bulk import's columns that this store keeps no field for, which are not stored.
		/// </summary>
		public static int Add(string host,
			string productName, string sku, string shortDescription,
			string quantity, decimal price, string retailPrice, string salePrice, string cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, string weight, int? weightMeasureId,
			string length, string height, string width,int? dimensionMeasureId, string sortOrder, string timeCreated,
			string showIfOutofStock, ICollection<CategoryInformation> categories,
			ProductImage[] images, List<ProductDescriptor> descriptors,List<ProductAttribute> attributes, params string[] unstored)
		{
			// Uses the same conversions as Update, so the same exception from
			// ConvertProductAttributeValues stops the insert before the database is reached.
			string featuredCategoriesValues=ConvertFeaturedCategoriesValues(categories);

			int? defaultImageId;
			string imageIds, imageTitleValues;
			ConvertImageIdValues(images,out defaultImageId,out imageIds,out imageTitleValues);

			string descriptorTitleValues,descriptorDescriptionValues,isBulletedListValues;
			ConvertDescriptorValues(descriptors,out descriptorTitleValues,out descriptorDescriptionValues,out isBulletedListValues);

			string attributeValues=ConvertProductAttributeValues(attributes);

			return Add(host, productName, sku,
								Utils.StringChangeEmptyToNull(shortDescription),
								Utils.ConvertNullableFromString<int?>(quantity),
								price,
								Utils.ConvertNullableFromString<decimal?>(retailPrice),
								Utils.ConvertNullableFromString<decimal?>(salePrice),
								Utils.ConvertNullableFromString<decimal?>(cost),
								manufacturerId,
								Utils.StringChangeEmptyToNull(manufacturerSKU),
								statusId, productTypeId,
								shipTypeId, shipEstimateId, taxTypeId,
								Utils.ConvertNullableFromString<decimal?>(weight),weightMeasureId,
								Utils.ConvertNullableFromString<decimal?>(length),
								Utils.ConvertNullableFromString<decimal?>(height),
								Utils.ConvertNullableFromString<decimal?>(width),
								dimensionMeasureId,
								Utils.ChangeBadConversionToDefault(sortOrder,0),
								Utils.ConvertNullableFromString<DateTime?>(timeCreated),
								Utils.ConvertNullableFromString<bool?>(showIfOutofStock),
								featuredCategoriesValues,
								defaultImageId,
								imageIds, imageTitleValues,
								descriptorTitleValues, descriptorDescriptionValues, isBulletedListValues,
								attributeValues);
		}

		public static int Add(string host,
			string productName, string sku, string shortDescription,
			int? quantity, decimal price, decimal? retailPrice, decimal? salePrice,
			decimal? cost,
			int manufacturerId, string manufacturerSKU, int statusId, int productTypeId,
			int shipTypeId, int shipEstimateId, int taxTypeId, decimal? weight, int? weightMeasureId,
			decimal? length, decimal? height, decimal? width,int? dimensionMeasureId,int sortOrder, DateTime? timeCreated,
			bool? showIfOutofStock, string categoriesValues, int? defaultImageId,
			string imageIds, string imageTitleValues,
			string descriptorTitleValues, string descriptorDescriptionValues, string isBulletedListValues,
			string attributeValues)
		{
			Database db=DBController.CreateDatabase(host);
			// The values are matched by position to RENBELIX_Product_Add's parameters. Keep the order
			// in step with the procedure.
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_Add",
				productName, sku, shortDescription, quantity, price, retailPrice,salePrice, cost,
				manufacturerId,manufacturerSKU,statusId, productTypeId,
				shipTypeId,shipEstimateId,taxTypeId,weight,weightMeasureId,length,height,width,dimensionMeasureId,sortOrder,timeCreated,showIfOutofStock,
				categoriesValues,defaultImageId,imageIds,imageTitleValues,
				descriptorTitleValues,descriptorDescriptionValues,isBulletedListValues,
				attributeValues);
			// The first column of the first row returned by the procedure is the new id; it is
			// read as text and parsed.
			object num=db.ExecuteScalar(cmd);
			return int.Parse(num.ToString());
		}

		public static void Delete(int productId)
		{
			// Deletes by id on the current request's database.
			Database db=DBController.CreateDatabase();
			DbCommand cmd=db.GetStoredProcCommand("RENBELIX_Product_Delete",productId);
			db.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Uses the host's own configuration and URLs. The table is square, image width plus 10: a
		/// 150px image gives a 160px table. On sale it shows the list price struck through, then
		/// the sale price and "Save 20% off" for 100 and 80. An unknown SKU gives an empty string.
		/// </summary>
		public static string GetProductSummaryHtml(string host,string sku)
		{
			Product p=Load(host,sku);
			if(null==p)
				return string.Empty;
			// Reads the UI section of the given host's configuration rather than the current
			// request's.
			UIConfigurationSection ui=(UIConfigurationSection)ConfigurationController.SiteConfigurationController.GetSection(host, UIConfigurationSection.SectionName);
			int tableWidth=ui.ProductSummaryImageWidth+10;
			// The short description is attribute-encoded and the name HTML-encoded. The first row
			// has a fixed 180px height whatever the image size. The {2:0%} format multiplies by
			// 100 and rounds to a whole percent, so 0.333 shows as 33%.
			return "<table style='width:"
				+(tableWidth).ToString()+"px; height:"
				+(tableWidth).ToString()+"px; border-bottom:1px dashed #CCCCCC; margin: 0px; padding: 10px;'><tr style='text-align:center;height:180px;'><td><a href='"
				+SiteNavigation.GetHostRewriterUrl(host,"Product",p.SKU)+"'><img style='border: 0px;' alt='"+HttpUtility.HtmlAttributeEncode(p.ShortDescription)
				+"' src='"+FileController.GetDbImageHttpHandlerUrl(host,p.DefaultImageId,ui.ProductSummaryImageWidth,ui.ProductSummaryImageHeight)+"' /></a></td></tr>"
				+"<tr style='text-align:center; margin:4px 4px 4px 4px;'><td><div><a href='"
				+SiteNavigation.GetHostRewriterUrl(host,"Product",p.SKU)+"'>"+HttpUtility.HtmlEncode(p.ProductName)+"</a>"
				+(p.IsNew ? "<span style='padding-left:20px; font-weight:bold; color:Red;'>New</span>" : "")
				+"</div><div>"
				+(p.SalePrice.HasValue 
				? string.Format("<span style='font-weight: bold; font-size: 10pt; font-family: verdana; text-decoration: line-through;'>{0:C}</span> <span style='font-weight: bold; font-size: 10pt; color: #b22222; font-family: verdana;'>{1:C} Save {2:0%} off</span>",p.Price,p.SalePrice.Value,p.SavePercentage)
				: string.Format("<span style='font-weight: bold; font-size: 10pt; color: #b22222; font-family: verdana;'>{0:C}</span>",p.Price))
				+"</div></td></tr></table>";
		}

		#region Helpers
		/// <summary>
		/// Starts from a copy of the product images, leaving the images array untouched. It then
		/// appends one image per available attribute value that has an ImageId, titled with the
		/// value text. Duplicates are kept.
		/// </summary>
		public List<ProductImage> GetProductImages(bool showOutofStock)
		{
			List<ProductImage> productImages=new List<ProductImage>(images);
			if(null!=productAttributes)
			{
				foreach (ProductAttribute attr in productAttributes)
				{
					// GetAvailableValues decides which values count under the showOutofStock
					// setting.
					List<ProductAttributeValue> attributeValues=attr.GetAvailableValues(showOutofStock);
					foreach (ProductAttributeValue attributeValue in attributeValues)
					{
						if(attributeValue.ImageId.HasValue)
							productImages.Add(new ProductImage(attributeValue.ImageId.Value,attributeValue.Value));
					}
				}
			}
			return productImages;
		}

		/// <summary>
		/// Caps a requested quantity by stock, returning the smallest of the request, each selected
		/// attribute value's quantity and the product quantity. A request of 10, a selected value
		/// with 4 and a product quantity of 6 give 4. productAttributes must be loaded.
		/// </summary>
		public int GetStockQuantity(int quantity,List<int> selectedAttributeValueIds)
		{
			int tempQuantity=quantity;

			foreach (ProductAttribute attr in productAttributes)
			{
				foreach(ProductAttributeValue value in attr.Values)
				{
					// Parsed as (selected && has quantity) ? lower : false, so unselected values
					// and values without a quantity never lower the cap.
					if(selectedAttributeValueIds.Contains(value.ProductAttributeValueId) && value.Quantity.HasValue? value.Quantity.Value<tempQuantity : false)
					{
						tempQuantity=value.Quantity.Value;
					}
				}
			}

			if(this.quantity.HasValue && this.quantity.Value<tempQuantity)
			{
				tempQuantity=this.quantity.Value;
			}

			return tempQuantity;
		}

		/// <summary>
		/// Builds comma-separated image ids and titles in matching positions, so images 7 and 9
		/// give "7,9". The last image flagged IsDefault wins and none flagged gives null; no images
		/// give empty strings.
		/// </summary>
		private static void ConvertImageIdValues(ProductImage[] images, out int? defaultImageId, out string imageIds, out string imageTitleValues)
		{
			defaultImageId=null;
			bool first=true;
			StringBuilder imageIdsBuilder=new StringBuilder();
			StringBuilder titleBuilder=new StringBuilder();
			foreach(ProductImage image in images)
			{
				if(image.IsDefault)
				{
					defaultImageId=image.ImageId;
				}

				if(!first)
				{
					imageIdsBuilder.Append(',');
					titleBuilder.Append(',');
				}
				else
				{
					first=false;
				}

				imageIdsBuilder.Append(image.ImageId);
				// Each title goes through Utils.ToDBNullString and then Utils.EscapeSeparators
				// before it is appended.
				titleBuilder.Append(Utils.EscapeSeparators(Utils.ToDBNullString(image.Title)));
			}

			imageIds=imageIdsBuilder.ToString();
			imageTitleValues=titleBuilder.ToString();
		}

		/// <summary>
		/// Builds three parallel comma lists with one entry per descriptor. Two descriptors, only
		/// the first bulleted, give isBulletedListValues "1,0"; a null list gives three empty
		/// strings.
		/// </summary>
		private static void ConvertDescriptorValues(List<ProductDescriptor> descriptors,out string descriptorTitleValues, out string descriptorDescriptionValues, out string isBulletedListValues )
		{
			bool first=true;
			StringBuilder titleBuilder, descriptionBuilder, isBulletedListBuilder;
			titleBuilder=new StringBuilder();
			descriptionBuilder=new StringBuilder();
			isBulletedListBuilder=new StringBuilder();
			if(null!=descriptors)
			{
				foreach (ProductDescriptor descriptor in descriptors)
				{
					if(!first)
					{
						titleBuilder.Append(',');
						descriptionBuilder.Append(',');
						isBulletedListBuilder.Append(',');
					}
					else
					{
						first=false;
					}
					titleBuilder.Append(Utils.EscapeSeparators(descriptor.Title));
					descriptionBuilder.Append(Utils.EscapeSeparators(descriptor.Descriptor));
					isBulletedListBuilder.Append(descriptor.IsBulletedList ? "1" : "0");
				}
			}
			descriptorTitleValues=titleBuilder.ToString();
			descriptorDescriptionValues=descriptionBuilder.ToString();
			isBulletedListValues=isBulletedListBuilder.ToString();
		}

		/// <summary>
		/// Commas separate attributes. Each starts with its attribute id, followed for every value
		/// by four semicolon-prefixed fields: value, price adjustment, quantity and image id.
		/// Attribute 3 with two values gives 3;v1;a1;q1;i1;v2;a2;q2;i2.
		/// </summary>
		private static string ConvertProductAttributeValues(List<ProductAttribute> attributes)
		{
			StringBuilder returnValue=new StringBuilder();
			bool first=true;
			if(null!=attributes)
			{
				foreach (ProductAttribute pa in attributes)
				{
					if(first)
					{
						first=false;
					}
					else
					{
						returnValue.Append(','.ToString());
					}
					returnValue.Append(pa.Attribute.AttributeId.ToString());
					// An attribute with no values throws ApplicationException, which stops Add or
					// Update before any database call.
					if(pa.Values==null || 0==pa.Values.Count)
						throw new ApplicationException("Attribute Values must be present before product attribute can be updated or added");
					foreach (ProductAttributeValue pav in pa.Values)
					{
						returnValue.Append(';'.ToString());
						returnValue.Append(Utils.EscapeSeparators(pav.Value)+';'.ToString());	
						returnValue.Append(pav.PriceAdjustment.ToString()+';'.ToString());
						returnValue.Append(Utils.ToDBNullString(pav.Quantity)+';'.ToString());
						returnValue.Append(Utils.ToDBNullString(pav.ImageId));
					}
				}
			}
			return returnValue.ToString();
		}

		/// <summary>
		/// Each category becomes id;featured;sortOrder with featured as 1 or 0, joined by commas.
		/// Category 5 featured at order 2 and category 8 unfeatured at order 0 give 5;1;2,8;0;0; a
		/// null or empty collection gives an empty string.
		/// </summary>
		private static string ConvertFeaturedCategoriesValues(ICollection<CategoryInformation> categories)
		{
			StringBuilder returnValue=new StringBuilder();
			bool first=true;
			if(null!=categories)
			{
				foreach (CategoryInformation c in categories)
				{
					if(first)
					{
						first=false;
					}
					else
					{
						returnValue.Append(','.ToString());
					}
					returnValue.Append(c.Id.ToString()).Append(';'.ToString());
					returnValue.Append(c.IsFeatured? "1" : "0").Append(';'.ToString());
					returnValue.Append(c.FeatureSortOrder.ToString());
				}
			}

			return returnValue.ToString();
		}
		#endregion

	}
}
