/*
 * Numeric page-link field whose links, once created by the base class, are rewritten by
 * RENBELIXPagerUtils.FixHyperLink. The links keep the current URL and set only the parameter named
 * by QueryStringField, which is "pageno" unless changed.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RaldaRel.OpenSource.WebControls {
    public class RENBELIXNumericPagerField : NumericPagerField {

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
}
