/*
 * Gives the web controls' display texts: each property looks up its string by key in the
 * assembly's embedded Resource resources, through one shared ResourceManager, again on every read.
 */
using System.Resources;

namespace RaldaRel.OpenSource.WebControls {
    /// <summary>
    /// The web controls' texts, read from Resource.resx for the current UI culture.
    /// </summary>
    internal static class Resource {

        /// <summary>
        /// A key that is in neither the neutral resources nor any culture's resources makes
        /// GetString return null rather than throw.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("RaldaRel.OpenSource.WebControls.Resource", typeof(Resource).Assembly);

        internal static string ShowRows {
            get { return resourceManager.GetString("ShowRows"); }
        }

        internal static string Page {
            get { return resourceManager.GetString("Page"); }
        }

        internal static string Of {
            get { return resourceManager.GetString("Of"); }
        }

        internal static string PreviousPage {
            get { return resourceManager.GetString("PreviousPage"); }
        }

        internal static string NextPage {
            get { return resourceManager.GetString("NextPage"); }
        }
    }
}
