/*
 * Abstract base for web user controls that carry a parameter string and an edit-mode flag.
 * Subclasses opt into editing by overriding Editable, SaveContent and DeleteContent, whose base
 * versions report not editable, return null and do nothing.
 */
namespace GarneRel.RaldaRel.Common
{
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public abstract class SideBoxUserControl : UserControl
    {
        private string parameters;
        public string Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        private bool editMode = false;
        public bool EditMode
        {
            get { return editMode; }
            set { editMode = value; }
        }

        public virtual bool Editable
        {
            get { return false; }
        }

        public virtual string SaveContent()
        {
            return null;
        }

        public virtual void DeleteContent()
        {
        }

    }

}
