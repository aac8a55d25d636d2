/*
 * Builds a site map of categories and products from the category and product data, for navigation
 * by request URL. Category.GetCategories is read breadth-first into a URL-keyed tree of NodeHolder
 * objects. The tree is kept in the ASP.NET cache for one hour under a host-prefixed key. Product
 * pages are resolved lazily: a product node is created under its first category's node, attached
 * to that node's shared child list, and cached separately. Every public lookup normalizes the URL
 * through FormulizeUrl and FindNodeHolder, then reads parent and child links from the holders.
 */
using System;
using System.Collections.Generic;
using System.Web;

using GarneRel.RaldaRel.Common;
using GarneRel.RaldaRel.Common.Object;
using System.Web.Caching;
using System.Text.RegularExpressions;
using System.Collections.Specialized;


namespace GarneRel.RaldaRel.Providers
{
    public class CategorySiteMapProvider : SiteMapProvider
    {
        public const string RootUrl = "AllCategories.aspx";
        /// <summary>
        /// Cache key of the category dictionary; the host prefix gives each host returned by
        /// SiteNavigation.GetHost its own tree.
        /// </summary>
        private string siteMapCategories
        {
            get
            {
                return SiteNavigation.GetHost() + "_SiteMapCategories";
            }
        }

        /// <summary>
        /// Key prefix for cached product nodes; the normalized product URL is appended to form the
        /// full key.
        /// </summary>
        private string siteMapProduct
        {
            get
            {
                return SiteNavigation.GetHost() + "SiteMapProduct_";
            }
        }

        /// <summary>
        /// Absolute expiration, in hours, shared by the category tree and every product entry.
        /// </summary>
        private const int cacheTimeByHour = 1;

        #region providers

        private SiteMapProvider parentSiteMapProvider = null;



        #endregion

        public CategorySiteMapProvider()
        { }

        public override System.Web.SiteMapNode CurrentNode
        {
            get
            {
                // Not stored on the provider; each read looks the raw URL up again, which may
                // build the category tree or a product node.
                return FindSiteMapNode(HttpContext.Current.Request.RawUrl);
            }
        }

        public override SiteMapProvider ParentProvider
        {
            get
            {
                return parentSiteMapProvider;
            }
            set
            {
                parentSiteMapProvider = value;
            }
        }

        public override SiteMapProvider RootProvider
        {
            get
            {
                // Walks up the chain of parent providers, so the topmost provider is returned.
                if (ParentProvider != null)
                {
                    return ParentProvider.RootProvider;
                }
                else
                {
                    return this;
                }
            }
        }

        private Dictionary<string, NodeHolder> GetCategoryNodes()
        {
            // The cached dictionary is shared by all requests on the host; it is null on first use
            // or after expiry.
            Dictionary<string, NodeHolder> nodes = (Dictionary<string, NodeHolder>)HttpContext.Current.Cache[siteMapCategories];
            if (null != nodes)
            {
                return nodes;
            }

            return LoadCategoryNodes();
        }

        private Dictionary<string, NodeHolder> LoadCategoryNodes()
        {
            // Keys are built with "Category/" but lookups arrive lower-cased from FormulizeUrl, so
            // the comparer must ignore case for them to match.
            Dictionary<string, NodeHolder> nodes = new Dictionary<string, NodeHolder>(StringComparer.OrdinalIgnoreCase);
            NodeHolder rootHolder = new NodeHolder(new SiteMapNode(this, RootUrl, SiteNavigation.ResolveUrl(RootUrl), "Categories"), null);
            nodes.Add(RootUrl, rootHolder);

            // Breadth-first order dequeues a parent before its subcategories, so a subcategory's
            // parent URL is already a key. A category whose parent URL is not found, such as a
            // top-level one, hangs under the root.
            Queue<Category> queue = new Queue<Category>(Category.GetCategories());
            while (queue.Count > 0)
            {
                Category category = queue.Dequeue();
                string url = ToCategoryUrl(category.ParentFullPath, category.Name);
                NodeHolder parentHolder = null;
                if (!nodes.TryGetValue(ToCategoryUrl(category.ParentFullPath), out parentHolder))
                {
                    parentHolder = rootHolder;
                }
                NodeHolder holder = new NodeHolder(new SiteMapNode(this, url, SiteNavigation.ResolveUrl(url), category.Name), parentHolder);
                parentHolder.Children.Add(holder);
                // Two categories that produce the same URL make Dictionary.Add throw here.
                nodes.Add(url, holder);

                if (null != category.SubCategories)
                {
                    foreach (Category subCategory in category.SubCategories)
                    {
                        queue.Enqueue(subCategory);
                    }
                }
            }

            // Insert replaces any existing entry, so a forced reload from FindNodeHolder swaps in
            // a fresh tree.
            HttpContext.Current.Cache.Insert(siteMapCategories, nodes, null, DateTime.Now.AddHours(cacheTimeByHour), Cache.NoSlidingExpiration );

            return nodes;
        }

        private NodeHolder FindNodeHolder(string rawUrl)
        {
            // Null when the URL has no ".aspx"; it then falls through to the null result.
            string url = FormulizeUrl(rawUrl);
            string sku = null;
            if (!string.IsNullOrEmpty(url))
            {
                if (IsCategoryUrl(url))
                {

                    Dictionary<string, NodeHolder> nodes = GetCategoryNodes();
                    NodeHolder holder = null;
                    if (nodes.TryGetValue(url, out holder))
                    {
                        return holder;
                    }
                    // A miss rebuilds the tree at once, so a category created since the last load
                    // is found before the hour expires; each URL that is still unknown costs
                    // another rebuild.
                    nodes = LoadCategoryNodes();
                    if (nodes.TryGetValue(url, out holder))
                    {
                        return holder;
                    }
                }
                else
                {
                    if (IsProductUrl(url, out sku))
                    {
                        // Cached per normalized URL, so each product page builds its node at most
                        // once per hour.
                        NodeHolder productHolder = (NodeHolder)HttpContext.Current.Cache[siteMapProduct + url];
                        if (productHolder == null)
                        {
                            // The product is placed under its first category only; an unknown
                            // product, or one in no category, has no node.
                            Category[] categories = Product.GetCategories(sku);
                            if (0 == categories.Length)
                                return null;
                            // Same URL form as LoadCategoryNodes uses, so the recursive lookup
                            // lands on the category's existing node.
                            string categoryUrl = ToCategoryUrl(categories[0].ParentFullPath, categories[0].Name);
                            // The recursive lookup returns null if the category URL is not in the
                            // tree.
                            NodeHolder categoryHolder = FindNodeHolder(categoryUrl);
                            if (null == categoryHolder)
                                return null;
                            productHolder = new NodeHolder(new SiteMapNode(this, url, SiteNavigation.ResolveUrl(url), sku), categoryHolder);
                            // This adds the product to the cached category's child list, under a
                            // lock as requests share it. When the product entry expires, the next
                            // request replaces the product's node there.
                            lock (categoryHolder.Children)
                            {
                                categoryHolder.Children.RemoveAll(child => child.Node.Key == url);
                                categoryHolder.Children.Add(productHolder);
                            }

                            HttpContext.Current.Cache.Insert(siteMapProduct + url, productHolder, null, DateTime.Now.AddHours(cacheTimeByHour), Cache.NoSlidingExpiration );
                        }
                        return productHolder;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reduces a URL to its lower-cased path up to the first ".aspx", relative to the
        /// application root. For example, "Category/Shoes.aspx?page=2" becomes
        /// "category/shoes.aspx". Returns null when there is no ".aspx".
        /// </summary>
        private string FormulizeUrl(string rawUrl)
        {
            string relativePath = SiteNavigation.GetRelativePathToApplicatonRoot(rawUrl);
            Match match = Regex.Match(relativePath.ToLower(), @"^(?<header>.+?\.aspx)");
            if (match.Success)
                return match.Groups["header"].Value;

            return null;
        }

        public override System.Web.SiteMapNode FindSiteMapNode(string rawUrl)
        {
            NodeHolder holder = FindNodeHolder(rawUrl);
            if (null != holder)
                return holder.Node;

            return null;
        }

        private bool IsCategoryUrl(string rawUrl)
        {
            // Any URL containing "Category/", in any case, or the root page itself counts as a
            // category URL.
            return Regex.IsMatch(rawUrl, @"Category\/", RegexOptions.IgnoreCase) || 0 == string.Compare(rawUrl, RootUrl, true);
        }
        private bool IsProductUrl(string rawUrl, out string sku)
        {
            sku = null;
            // The SKU is everything between "Product/" and ".aspx"; for example,
            // "product/ab-12.aspx" yields "ab-12". It is lower-cased because FormulizeUrl
            // lower-cases the URL.
            Match match = Regex.Match(rawUrl, @"Product\/(?<sku>.*)\.aspx$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                sku = match.Groups["sku"].Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called with a parent path and a name for a category's own URL, or with the parent path
        /// alone for its parent's URL.
        /// </summary>
        private string ToCategoryUrl(params string[] names)
        {
            return string.Format("Category/{0}.aspx", SiteNavigation.ConcatenatePartsToUrl(names));
        }

        /// <summary>
        /// Links a SiteMapNode to its parent and children. Children is a mutable list that product
        /// lookups extend after the tree is built, and the list object itself serves as the lock.
        /// </summary>
        private class NodeHolder
        {
            private SiteMapNode node;
            private NodeHolder parent;
            public List<NodeHolder> Children;

            public SiteMapNode Node
            {
                get
                {
                    return node;
                }
            }

            public NodeHolder Parent
            {
                get
                {
                    return parent;
                }
            }

            public NodeHolder(SiteMapNode node, NodeHolder parent)
            {
                this.node = node;
                this.parent = parent;
                this.Children = new List<NodeHolder>();
            }
        }

        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            // A node's key is its URL, so the lookup goes through FindNodeHolder again. A product
            // key may create and attach the product node as a side effect.
            NodeHolder holder = FindNodeHolder(node.Key);
            if (null == holder)
                return null;
            // Same lock as the product insertion in FindNodeHolder, so the list is not changed
            // while it is copied.
            lock (holder.Children)
            {
                // An empty child list yields null rather than an empty collection.
                if (holder.Children.Count == 0)
                    return null;

                SiteMapNodeCollection childNodes = new SiteMapNodeCollection(holder.Children.Count);
                foreach (NodeHolder child in holder.Children)
                {
                    childNodes.Add(child.Node);
                }

                return childNodes;
            }
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            Dictionary<string, NodeHolder> nodes = GetCategoryNodes();
            // The root entry is always present, because LoadCategoryNodes adds it before any
            // category.
            return nodes[RootUrl].Node;
        }

        public override SiteMapNode GetParentNode(SiteMapNode node)
        {
            NodeHolder holder = FindNodeHolder(node.Key);
            if (null == holder)
                return null;

            // Only the root holder has no parent; its parent is then the parent provider's root
            // node, which links this tree under the parent provider's tree.
            if (null != holder.Parent)
            {
                return holder.Parent.Node;
            }
            else
            {
                if (null != parentSiteMapProvider)
                {
                    return parentSiteMapProvider.RootNode;
                }
            }

            return null;
        }

        public override void Initialize(string name, NameValueCollection attributes)
        {
            // No custom attributes are read; only the base provider settings are applied.
            base.Initialize(name, attributes);
                                       
        }

     

    }
}
