/*
 * Rebuilds the links of DataPager fields so they keep the current request URL and change only the
 * page parameter. Each field first lets its base class create its hyperlinks, then passes them to
 * FixHyperLink. FixHyperLink takes the "name=digits" pair from each link and either substitutes it
 * in the raw request URL or appends it there.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RaldaRel.OpenSource.WebControls {
    public class RENBELIXNextPreviousPagerField : NextPreviousPagerField {
        private string _QueryStringField = "pageno";

        [System.ComponentModel.DefaultValue("pageno")]
        public string QueryStringField {
            get { return _QueryStringField; }
            set { _QueryStringField = value; }
        }

        public override void CreateDataPagers(DataPagerFieldItem container, int startRowIndex, int maximumRows, int totalRowCount, int fieldIndex) {
            base.CreateDataPagers(container, startRowIndex, maximumRows, totalRowCount, fieldIndex);

            RENBELIXPagerUtils.FixHyperLink(container, QueryStringField);
            
        }

    }

    internal static class RENBELIXPagerUtils {
        public static void FixHyperLink(Control container, string queryStringField) {
            foreach (Control c in container.Controls) {
                if (c is HyperLink) {
                    HyperLink hl = (HyperLink)c;
                    // Matches the parameter name followed by "=" and one or more digits, for
                    // example "pageno=3".
                    string pattern = string.Format(@"(?<pageField>{0}=\d+)", queryStringField);
                    Match m = Regex.Match(hl.NavigateUrl, pattern, RegexOptions.IgnoreCase);
                    // Links whose URL lacks the pair are left unchanged.
                    if (m.Success) {

                        if (Regex.IsMatch(HttpContext.Current.Request.RawUrl, pattern)) {
                            // A raw URL of "/list.aspx?pageno=1&cat=2" with a link pair "pageno=4"
                            // becomes "/list.aspx?pageno=4&cat=2", keeping the other parameters.
                            hl.NavigateUrl = Regex.Replace(HttpContext.Current.Request.RawUrl, pattern, m.Groups["pageField"].Value);
                        } else {
                            // The pair is appended with the right separator. "/list.aspx" becomes
                            // "/list.aspx?pageno=3", "/list.aspx?cat=2" becomes
                            // "/list.aspx?cat=2&pageno=3", and a URL ending in "?" gets the pair
                            // with no separator.
                            hl.NavigateUrl = string.Format("{0}{1}{2}", HttpContext.Current.Request.RawUrl, HttpContext.Current.Request.RawUrl.EndsWith("?") ? "" : HttpContext.Current.Request.RawUrl.Contains('?') ? "&" : "?", m.Groups["pageField"].Value);
                        }
                    }
                }
            }
        }//eof FixHyperLink
    }
}
