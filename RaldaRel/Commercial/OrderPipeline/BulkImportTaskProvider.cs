/*
 * Imports tab-separated product rows stored in pending bulk import records, creating or updating
 * products for each host. RunTask loads every attribute, manufacturer and category of the host
 * into name-keyed dictionaries, then splits each new import into rows and hands them to Import.
 * Import walks the rows in order: a row with column 9 empty starts a product, and the rows right
 * after it with column 9 filled supply that product's attribute values. Missing manufacturers,
 * attributes and categories are created through the GetOrCreate helpers, which add them to the
 * shared dictionaries so later rows and later imports in the same run reuse them.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using RaldaRel.Commercial.Core;
using RaldaRel.OpenSource.Core;
using System.Collections.Specialized;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class BulkImportTaskProvider: TaskProvider
    {
        /// <summary>
        /// Attributes keyed by name, case-insensitive, filled in RunTask and extended by
        /// GetOrCreateAttribute.
        /// </summary>
        Dictionary<string, RENBELIXAttribute> allAttributes;
        /// <summary>
        /// Manufacturer ids keyed by manufacturer name, extended by GetOrCreateManufacturerId.
        /// </summary>
        Dictionary<string, int> allManufacturers;
        /// <summary>
        /// Categories keyed by their colon-joined full path, extended by GetOrCreateCategories for
        /// each level it creates.
        /// </summary>
        Dictionary<string, CategoryInformation> allCategories;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
        }
        /// <summary>
        /// The caches are rebuilt on every run and must be filled before any import is read,
        /// because Import and the helpers use them without null checks.
        /// </summary>
        protected override void RunTask(string host, IConfigurationSource cfgSrc)
        {
            this.allAttributes = new Dictionary<string, RENBELIXAttribute>(StringComparer.OrdinalIgnoreCase);
            this.allManufacturers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            this.allCategories = new Dictionary<string, CategoryInformation>(StringComparer.OrdinalIgnoreCase);

            // Dictionary.Add throws on a repeated key, so two names differing only by case here,
            // or among manufacturers or category paths below, stop the run before any import is
            // read.
            foreach (RENBELIXAttribute attribute in RENBELIXAttribute.GetAll(host))
            {
                this.allAttributes.Add(attribute.Name, attribute);
            }

            foreach (Manufacturer manufacturer in Manufacturer.GetAll(host))
            {
                this.allManufacturers.Add(manufacturer.Name, manufacturer.ManufacturerId);
            }

            foreach (Category category in Category.GetAllByHost(host))
            {
                this.allCategories.Add(category.FullCategoryPath, new CategoryInformation(category.FullCategoryPath, category.CategoryId, false, 0));
            }


            List<string[]> allLines;

            // Each pending import gets a fresh row list; an exception outside Import's per-row
            // catch, such as from MarkAsCompleted, leaves this loop and skips the remaining
            // imports.
            foreach (BulkImport item in BulkImport.GetNew(host))
            {
                allLines = new List<string[]>();
                // Blank lines are dropped and the first line is taken as the header. A file with
                // only a header is marked completed with nothing imported.
                string[] lines = item.Data.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 1; i < lines.Length; i++)
                {
                    // Rows are split on tabs without trimming; Import reads columns by position up
                    // to index 18, and a short row fails with an index exception that Import logs
                    // for that row.
                    allLines.Add(lines[i].Split('\t'));
                }

                if (allLines.Count > 0)
                    this.Import(host, item.BulkImportId, allLines);
                else
                    BulkImport.MarkAsCompleted(host, item.BulkImportId, 0, 0, string.Empty);
            }

        }

        /// <summary>
        /// Processes rows as product groups. total counts product rows seen and successful counts
        /// those whose add or update finished without an exception. For rows P1, A, A, P2, where
        /// the A rows have column 9 set, P1 gets two attribute values, P2 none, and total ends at
        /// 2.
        /// </summary>
        void Import(string host, int bulkImportId, List<string[]> allLines)
        {
            System.Text.StringBuilder logSb = new StringBuilder();
            int total = 0;
            int successful = 0;

            for (int i = 0; i < allLines.Count; i++)
            {
                try
                {
                    string[] detail = allLines[i];

                    // A row with column 9 set that no preceding product consumed, such as the very
                    // first row, is logged as invalid and not counted in total.
                    if (string.IsNullOrEmpty(detail[9]))
                    {
                        ++total;
                        string sku = null;
                        int productId = 0;

                        // A non-empty SKU in column 2 that matches an existing product makes this
                        // row an update; an empty or unmatched SKU leaves productId at 0 and the
                        // row adds a new product.
                        if (!string.IsNullOrEmpty(detail[2]))
                        {
                            sku = detail[2];
                            Product product = Product.Load(host, sku);

                            if (null != product)
                            {
                                productId = product.ProductId;
                            }
                        }

                        List<ProductImage> allImages = new List<ProductImage>();

                        string imagePaths = detail[8];

                        // Column 8 holds comma-separated image URLs. Each is stored only when data
                        // comes back with an allowed content type; others are skipped without a
                        // log entry, and the first stored image becomes the default.
                        foreach (string imagePath in imagePaths.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string contentType = null;
                            byte[] imageData = WebUtils.GetWebPageData(imagePath, ref contentType);
                            if (null != imageData)
                            {
                                if (WebUtils.IsImageContentTypeAllowed(contentType))
                                {
                                    int imageId = DbImage.Add(host, imageData, contentType);

                                    ProductImage image = new ProductImage(imageId);

                                    if (0 == allImages.Count)
                                        image.IsDefault = true;

                                    allImages.Add(image);
                                }
                            }
                        }

                        // Values are grouped per attribute so a repeated attribute name in the
                        // following rows merges into one ProductAttribute. This local hides the
                        // allAttributes field, which is reached only through GetOrCreateAttribute.
                        Dictionary<RENBELIXAttribute, List<ProductAttributeValue>> allAttributes = new Dictionary<RENBELIXAttribute, List<ProductAttributeValue>>();

                        // Consumes following rows while column 9 is set, advancing the outer index
                        // so they are not visited again. If an exception stops a product partway
                        // through, the outer loop resumes after the last consumed row and any
                        // remaining rows of that group are logged as invalid lines.
                        while ((i + 1) < allLines.Count && !string.IsNullOrEmpty(allLines[i + 1][9]))
                        {
                            i++;


                            RENBELIXAttribute attribute = GetOrCreateAttribute(host, allLines[i][9]);

                            if (!allAttributes.ContainsKey(attribute))
                                allAttributes.Add(attribute, new List<ProductAttributeValue>());

                            List<ProductAttributeValue> allValues = allAttributes[attribute];

                            decimal price = 0;
                            // An empty or unparsable price in column 12 leaves price at 0 instead
                            // of failing the row.
                            decimal.TryParse(allLines[i][12], out price);

                            string contentType = null;

                            int? imageId = null;
                            string imagePath = allLines[i][11];
                            // Column 11 is an optional per-value image; unless its content type is
                            // allowed the value keeps a null image id.
                            if (!string.IsNullOrEmpty(imagePath))
                            {
                                byte[] imageData = WebUtils.GetWebPageData(imagePath, ref contentType);

                                if (WebUtils.IsImageContentTypeAllowed(contentType))
                                {
                                    imageId = DbImage.Add(host, imageData, contentType);
                                }
                            }

                            // Column 10 supplies the value text and column 13 a nullable integer.
                            allValues.Add(new ProductAttributeValue(imageId, allLines[i][10], Utils.ConvertNullableFromString<int?>(allLines[i][13]), price));
                        }

                        List<ProductAttribute> allProductAttributes = new List<ProductAttribute>();

                        foreach (RENBELIXAttribute ato in allAttributes.Keys)
                        {
                            allProductAttributes.Add(new ProductAttribute(ato, allAttributes[ato]));
                        }

                        // Column 1 goes through Utils.GetUrlableString before being passed to Add
                        // or Update and written to the log; column 0 gets the same conversion
                        // before it is used as the category path.
                        string urlableEnvName = Utils.GetUrlableString(detail[1]);
                        if (0 == productId)
                        {
                            // Add and Update take the same arguments after the product id, so a
                            // change to the column mapping must be made in both calls.
                            // decimal.Parse on column 5 throws on bad input, which fails only this
                            // row.
                            Product.Add(host,
								urlableEnvName,
								sku,
								detail[3],
								detail[4],
								decimal.Parse(detail[5]),
								detail[14],
								detail[15],
								detail[16],
								GetOrCreateManufacturerId(host, detail[6]),
								null,
								1,
								1,
								1,
								1,
								1,
								detail[7],
								null,
								null,
								null,
								null,
								null,
								"0",
								null,
								null,
								GetOrCreateCategories(host, Utils.GetUrlableString(detail[0])),
								allImages.ToArray(),
								null,
								allProductAttributes,
								null,
								null,
								null,
								null,
								detail[17],
								detail[18],
								null);

                            logSb.AppendFormat("Added Product '{0}'\n", urlableEnvName);
                        }
                        else
                        {
                            Product.Update(host,
                                    productId,
                                    urlableEnvName,
									sku,
									detail[3],
									detail[4],
									decimal.Parse(detail[5]),
									detail[14],
									detail[15],
									detail[16],
									GetOrCreateManufacturerId(host, detail[6]),
									null,
									1,
									1,
									1,
									1,
									1,
									detail[7],
									null,
									null,
									null,
									null,
									null,
									"0",
									null,
									null,
									GetOrCreateCategories(host, Utils.GetUrlableString(detail[0])),
									allImages.ToArray(),
									null,
									allProductAttributes,
									null,
									null,
									null,
									null,
									detail[17],
									detail[18],
									null);

                            logSb.AppendFormat("Updated Product SKU '{0}'\n", sku);
                        }

                        successful++;
                    }
                    else
                    {
                        // The raw row is logged rejoined with tabs.
                        logSb.AppendFormat("Error: invalid line '{0}'\n", string.Join("\t", allLines[i]));
                    }

                }
                catch (Exception ex)
                {
                    // Any failure in a row, including missing columns or a failed database call,
                    // is logged and the next row is tried; images or categories already created
                    // for the row are not undone here.
                    logSb.AppendFormat("Error: '{0}'\n", ex.ToString());
                }



            }

            // Called once per import after all rows, even when every row failed.
            BulkImport.MarkAsCompleted(host, bulkImportId, total, successful, logSb.ToString());
        }

        /// <summary>
        /// Returns the cached attribute or creates one as a single-selection list using the name
        /// for both name arguments, then reloads it by id and caches that object.
        /// </summary>
        private RENBELIXAttribute GetOrCreateAttribute(string host, string attributeName)
        {
            RENBELIXAttribute attribute;
            if (!this.allAttributes.TryGetValue(attributeName, out attribute))
            {
                int attributeId = RENBELIXAttribute.Add(host, attributeName, attributeName, false,
                    (int)SelectionTypeEnum.SingleSelectionList, 1);
                attribute = RENBELIXAttribute.Get(host, attributeId);
                this.allAttributes.Add(attributeName, attribute);
            }

            return attribute;
        }

        /// <summary>
        /// Returns the cached id or creates a manufacturer from the name alone and caches the new
        /// id.
        /// </summary>
        private int GetOrCreateManufacturerId(string host, string manufacturerName)
        {
            int manufacturerId;
            if (!this.allManufacturers.TryGetValue(manufacturerName, out manufacturerId))
            {
                manufacturerId = Manufacturer.Add(host, manufacturerName, null, null);
                this.allManufacturers.Add(manufacturerName, manufacturerId);
            }

            return manufacturerId;
        }

        /// <summary>
        /// Returns a one-element list with the category for a colon-separated path, creating each
        /// missing level from the top down. For 'A:B' with only 'A' known, the loop takes the id of
        /// 'A' as parent, then creates 'B' under it.
        /// </summary>
        private List<CategoryInformation> GetOrCreateCategories(string host, string categoryPath)
        {
            CategoryInformation categoryInformation;
            if (!this.allCategories.TryGetValue(categoryPath, out categoryInformation))
            {
                string[] categoryParts = categoryPath.Split(new char[] { ':'});
                string parentPath = string.Empty;
                int? parentId = null;

                foreach (string part in categoryParts)
                {
                    // parentPath grows one level per part: 'A', then 'A:B', then 'A:B:C'.
                    parentPath = (string.IsNullOrEmpty(parentPath) ? string.Empty : parentPath + ':') + part;

                    if (!this.allCategories.TryGetValue(parentPath, out categoryInformation))
                    {
                        int newCategoryId = Category.Add(host, parentId, part, null, null, 0, 2, true, null, null, null, null);
                        Category c = Category.GetCategory(host, newCategoryId);

                        // Caches under the path the store reports; the lookup after the loop
                        // expects it to equal the requested path.
                        this.allCategories.Add(c.FullCategoryPath, new CategoryInformation(
                            c.FullCategoryPath, c.CategoryId, false, 0
                            ));
                        parentId = newCategoryId;
                    }
                    else
                    {
                        parentId = categoryInformation.Id;
                    }

                    
                }

                categoryInformation = this.allCategories[categoryPath];
            }

            return new List<CategoryInformation>() { categoryInformation };
        }
    }
}
