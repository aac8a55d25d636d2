/*
 * One content page of a TabStrip, as a Panel whose inner markup becomes child controls. It carries
 * the title shown in the strip's header and an Active flag the strip reads to choose a tab, both
 * kept in ViewState.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;

namespace GarneRel.RaldaRel.WebControls
{
    [
        ParseChildren(false),
        ToolboxData("<{0}:Tab runat=\"server\"></{0}:Tab>")
    ]
    public class Tab : Panel
    {
        public string TabTitle
        {
            get
            {
                object o = this.ViewState["TabTitle"];
                if (null == o)
                    return string.Empty;
                return (string)o;
            }
            set
            {
                this.ViewState["TabTitle"] = value;
            }
        }
        public bool Active
        {
            get
            {
                object o = this.ViewState["TabActive"];
                if (null == o)
                    return false;
                return (bool)o;
            }
            set
            {
                this.ViewState["TabActive"] = value;
            }

        }
    }
}
