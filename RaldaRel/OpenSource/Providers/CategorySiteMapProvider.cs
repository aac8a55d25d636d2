/*
 * Builds a site map of store categories and products for ASP.NET navigation, keyed by page URLs.
 * Category nodes form one dictionary, built breadth-first from Category.GetCategories and kept in
 * the ASP.NET cache for an hour under a host-specific key. Product nodes are made on demand and
 * cached one per URL. Every lookup of the current node, its children or its parent goes through
 * FindNodeHolder, which trims the URL and then takes the category or the product path. NodeHolder
 * links each node to its parent and children, and each product node is hung under the cached
 * holder of its category.
 */
using RaldaRel.OpenSource.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;

namespace RaldaRel.OpenSource.Providers
{
    /// <summary>
    /// No nodes are kept in fields; they live in the ASP.NET cache, so each instance reads the same
    /// cached trees for a given host.
    /// </summary>
    public class CategorySiteMapProvider : System.Web.SiteMapProvider
    {
        /// <summary>
        /// Serves as the root node's key and its dictionary key, and IsCategoryUrl also treats it
        /// as a category URL.
        /// </summary>
        public const string RootUrl = "AllCategories.aspx";

        /// <summary>
        /// The host prefix gives each host its own cached category tree.
        /// </summary>
        private string siteMapCategories
        {
            get { return SiteNavigation.GetHost() + "_SiteMapCategories"; }
        }

        /// <summary>
        /// Each product cache key is this prefix followed by the trimmed product URL.
        /// </summary>
        private string siteMapProduct
        {
            get { return SiteNavigation.GetHost() + "SiteMapProduct_"; }
        }

        /// <summary>
        /// Entries expire an hour after insertion; sliding expiration is off, so frequent reads do
        /// not keep them alive.
        /// </summary>
        private const int cacheTimeByHour = 1;

        private SiteMapProvider parentSiteMapProvider = null;

        public CategorySiteMapProvider()
        {

        }

        public override SiteMapNode CurrentNode
        {
            get
            {
                // Resolved again from the raw request URL on every read, with no caching of the
                // result.
                return FindSiteMapNode(HttpContext.Current.Request.RawUrl);
            }
        }

        public override SiteMapProvider ParentProvider
        {
            get { return parentSiteMapProvider; }
            set { parentSiteMapProvider = value; }
        }

        public override SiteMapProvider RootProvider
        {
            get
            {
                // Walks up the parent chain to the first provider that has no parent.
                if(null != ParentProvider)
                {
                    return ParentProvider.RootProvider;
                }
                else
                {
                    return this;
                }
            }
        }

        // create a simple Hashtable that contains childrens
        private Dictionary<string, NodeHolder> GetCategoryNodes()
        {
            // A missing or expired entry gives null here, which triggers a full rebuild.
            Dictionary<string, NodeHolder> nodeHolders = HttpContext.Current.Cache[siteMapCategories] as Dictionary<string, NodeHolder>;

            if(null != nodeHolders)
            {
                return nodeHolders;
            }

            return LoadCategoryNodes();
        }

        private Dictionary<string, NodeHolder> LoadCategoryNodes()
        {
            // Keys ignore case, because FormulizeUrl lowercases incoming URLs while ToCategoryUrl
            // builds keys with "Store/Category" capitalized.
            Dictionary<string, NodeHolder> nodeHolders = new Dictionary<string, NodeHolder>(StringComparer.OrdinalIgnoreCase);

            // root node
            SiteMapNode root = new SiteMapNode(this, RootUrl, SiteNavigation.ResolveUrl("Store/" + RootUrl), "Categories");
            root["Hidden"] = "True";
            NodeHolder node = new NodeHolder(root, null);
            nodeHolders.Add(RootUrl, node);

            // Subcategories are queued after their parent, so the parent's holder is in the
            // dictionary before its children look it up.
            Queue<Category> headers = new Queue<Category>(Category.GetCategories());

            while(headers.Count > 0)
            {
                Category header = headers.Dequeue();
                string url = ToCategoryUrl(header.ParentFullPath, header.Name);

                NodeHolder parentNode = null;
                // When no holder exists for the parent URL, the category is attached to the root.
                if(!nodeHolders.TryGetValue(ToCategoryUrl(header.ParentFullPath), out parentNode))
                {
                    parentNode = node;
                }

                NodeHolder currentNode = new NodeHolder(new SiteMapNode(this, url, SiteNavigation.ResolveUrl(url), header.Name, header.Description), parentNode);
                parentNode.Children.Add(currentNode);

                // A duplicate URL still joins its parent's children, but the dictionary keeps the
                // first holder for that key.
                if(!nodeHolders.ContainsKey(url))
                    nodeHolders.Add(url, currentNode);

                if(null != header.SubCategories)
                {
                    foreach(Category subHeader in header.SubCategories)
                    {
                        headers.Enqueue(subHeader);
                    }
                }
            }

            // The new tree replaces any cached one for this host.
            HttpContext.Current.Cache.Insert(siteMapCategories, nodeHolders, null, DateTime.Now.AddHours(cacheTimeByHour), Cache.NoSlidingExpiration);
            

            return nodeHolders;
        }

        private NodeHolder FindNodeHolder(string rawUrl)
        {
            string url = FormulizeUrl(rawUrl);
            string sku = null;

            // A path without ".aspx" gives null from FormulizeUrl, so such URLs have no node.
            if(string.IsNullOrEmpty(url))
                return null;

            if(IsCategoryUrl(url))
            {
                Dictionary<string, NodeHolder> nodeHolders = GetCategoryNodes();
                NodeHolder node;

                if(nodeHolders.TryGetValue(url, out node))
                {
                    return node;
                }
                else
                {
                    // A miss forces a rebuild in case the category was added after the cached tree
                    // was built; this happens on every miss, including URLs that never match.
                    nodeHolders = LoadCategoryNodes();
                    if(nodeHolders.TryGetValue(url, out node))
                    {
                        return node;
                    }
                    else
                    {
                        return null; //might have been removed
                    }
                }
            }
            else if(IsProductUrl(url, out sku))
            {
                // Because holders are cached per URL, only the first request for a product queries
                // its categories.
                NodeHolder node = HttpContext.Current.Cache[siteMapProduct + url] as NodeHolder;
                if(null == node)
                {
                    Category[] categories = Product.GetCategories(sku);
                    // A product with no category gets no node, and nothing is cached, so it is
                    // looked up again next time.
                    if(0 == categories.Length)
                        return null; // do not cache it

                    // Only the first category returned becomes the parent, and its URL is built
                    // from the parent path plus the name, the same way LoadCategoryNodes keys it.
                    string categoryUrl = ToCategoryUrl(categories[0].ParentFullPath, categories[0].Name);
                    // This recursion takes the category branch, which may rebuild the tree if the
                    // category is new.
                    NodeHolder parent = FindNodeHolder(categoryUrl);
                    if(null == parent)
                        return null; // the category might have been removed
                    node = new NodeHolder(new SiteMapNode(this, url, SiteNavigation.ResolveUrl(url), sku), parent);
                    // This adds the product to the cached category node's children, so it then
                    // shows up in that category's child list. Requests share that node, so its
                    // children change under a lock, and a node left by an expired entry is replaced.
                    lock(parent.Children)
                    {
                        parent.Children.RemoveAll(child => child.Node.Key == url);
                        parent.Children.Add(node);
                    }

                    // The node is cached only after it is attached to its parent, so a later cache
                    // hit returns a node that already appears in its parent's child list.
                    HttpContext.Current.Cache.Insert(siteMapProduct + url, node, null, DateTime.Now.AddHours(cacheTimeByHour), Cache.NoSlidingExpiration);
                }

                return node;
            }
            return null;
        }

        private string FormulizeUrl(string rawUrl)
        {
            string relativePath = SiteNavigation.GetRelativePathToApplicatonRoot(rawUrl);

            // The match keeps everything up to the first ".aspx" and drops the rest. For
            // example, "Store/Category/Shoes.aspx?page=2" becomes "store/category/shoes.aspx".
            Match match = Regex.Match(relativePath.ToLower(), @"^(?<header>.+?\.aspx)");
            if(match.Success)
                return match.Groups["header"].Value;

            return null;
        }

        public override SiteMapNode FindSiteMapNode(string rawUrl)
        {
            
            NodeHolder node = FindNodeHolder(rawUrl);

            if(null != node)
                return node.Node;

            return null;
        }

        private bool IsCategoryUrl(string rawUrl)
        {
            // "Category/" may appear anywhere in the URL, in any case; the root page also counts,
            // so it is found in the category dictionary.
            return (Regex.IsMatch(rawUrl, @"Category\/", RegexOptions.IgnoreCase) || 0 == string.Compare(rawUrl, RootUrl, true));
        }

        private bool IsProductUrl(string rawUrl, out string sku)
        {
            sku = null;

            // The SKU is everything between "Product/" and a trailing ".aspx"; for example,
            // "store/product/ab-12.aspx" gives "ab-12". The category test runs first, so a URL
            // matching both is treated as a category.
            Match results = Regex.Match(rawUrl, @"Product\/(?<sku>.*)\.aspx$", RegexOptions.IgnoreCase);
            if(results.Success)
            {
                sku = results.Groups["sku"].Value;
                return true;
            }

            return false;
        }


        private string ToCategoryUrl(params string[] names)
        {
            // With a single part, as in the parent lookup, the URL is built from the parent path
            // alone.
            return string.Format("Store/Category/{0}.aspx", SiteNavigation.ConcatenatePartsToUrl(names));
        }

        public override SiteMapNodeCollection GetChildNodes(SiteMapNode node)
        {
            // The node's key is its URL, so this repeats the full lookup rather than using the
            // node passed in.
            NodeHolder nodeHolder = FindNodeHolder(node.Key);

            if(null == nodeHolder)
                return null;

            lock(nodeHolder.Children)
            {
                // Returns null rather than an empty collection when there are no children.
                if(nodeHolder.Children.Count == 0)
                    return null;

                // Copying under the lock gives callers a snapshot, so products added later by
                // other requests do not change it.
                SiteMapNodeCollection smnc = new SiteMapNodeCollection(nodeHolder.Children.Count);
                foreach(NodeHolder node2 in nodeHolder.Children)
                {
                    smnc.Add(node2.Node);
                }

                return smnc;
            }
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            Dictionary<string, NodeHolder> nodeHolders = GetCategoryNodes();

            // LoadCategoryNodes always adds RootUrl, so this key is present in any dictionary it
            // builds.
            return nodeHolders[RootUrl].Node;
        }

        public override SiteMapNode GetParentNode(SiteMapNode node)
        {
            NodeHolder currentNode = FindNodeHolder(node.Key);
            if(null == currentNode)
                return null; // might have been removed
            // Only the root holder has no parent; the parent provider's root node, if there is
            // one, is returned in its place, which joins this tree under that provider.
            if(null != currentNode.Parent)
            {
                return currentNode.Parent.Node;
            }
            else
            {
                if(null != parentSiteMapProvider)
                {
                    return parentSiteMapProvider.RootNode;
                }
                return null;
            }
        }

        public override void Initialize(string name, NameValueCollection attributes)
        {
            // No attributes are read here; the base class handles them.
            base.Initialize(name, attributes);
        }

        /// <summary>
        /// Pairs a SiteMapNode with the tree links this provider walks: Node and Parent are fixed
        /// at construction, while Children grows.
        /// </summary>
        class NodeHolder
        {
            private SiteMapNode node;
            private NodeHolder parent;
            /// <summary>
            /// Once cached, this list is shared across requests; GetChildNodes and the product
            /// branch lock on it before reading or changing it.
            /// </summary>
            public List<NodeHolder> Children;

            public SiteMapNode Node
            {
                get { return node; }
            }

            public NodeHolder Parent
            {
                get { return parent; }
            }

            public NodeHolder(SiteMapNode node, NodeHolder parent)
            {
                this.node = node;
                this.parent = parent;
                Children = new List<NodeHolder>();
            }
        }
    }
}
