/*
 * Builds a tab header row and a content panel from the Tab controls declared inside it. In
 * RenderAllTabs mode every tab is rendered and inactive ones are hidden with display style; the
 * included script switches tabs in the browser and stores the index in a hidden field that
 * ActiveTabIndex reads on postback. In MultiView mode each header holds a LinkButton whose
 * postback runs Tab_Click, which switches the MultiView and the tabs' Active flags. OnInit
 * registers the embedded script and stylesheet, CreateChildControls builds the tree, OnPreRender
 * emits colour settings and a setActiveIndex function, and Render applies classes and styles.
 * Render and Tab_Click find children by position, so the order of Controls.Add in
 * CreateControlHierarchy must stay.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Design;

namespace GarneRel.RaldaRel.WebControls
{
    [
        ParseChildren(true, "Tabs"),
        ToolboxData("<{0}:TabStrip runat=\"server\"></{0}:TabStrip>")
    ]
    public class TabStrip : CompositeControl
    {
        private const string JSINCLUDE_NAME = "__TabStrip__Javascript";
        private const string STYLESHEET_NAME = "__TabStrip__Stylesheet";

        /// <summary>
        /// Filled by the page parser from the inner markup, as ParseChildren names "Tabs".
        /// </summary>
        private TabCollection tabs = new TabCollection();

        /// <summary>
        /// The colour properties are CSS colour strings. They are written as text both into inline
        /// styles in Render and into the script built in OnPreRender.
        /// </summary>
        public string TabActiveBackColor
        {
            get
            {
                object o = this.ViewState["TabActiveBackColor"];
                if (null == o)
                    return "white";
                return (string)o;
            }

            set
            {
                this.ViewState["TabActiveBackColor"] = value;
            }
        }
        public string TabInactiveBackColor
        {
            get
            {
                object o = this.ViewState["TabInactiveBackColor"];
                if (null == o)
                    return "#F2F2ED";
                return (string)o;
            }

            set
            {
                this.ViewState["TabInactiveBackColor"] = value;
            }
        }

        public string TabHoverBackColor
        {
            get
            {
                object o = this.ViewState["TabHoverBackColor"];
                if (null == o)
                    return "yellow";
                return (string)o;
            }

            set
            {
                this.ViewState["TabHoverBackColor"] = value;
            }
        }

        public string TabBorderColor
        {
            get
            {
                object o= this.ViewState["TabBorderColor"];
                if(null==o)
                    return "#879293";
                return (string)o;
            }

            set
            {
                this.ViewState["TabBorderColor"] = value;
            }
        }

        /// <summary>
        /// Decides the structure CreateControlHierarchy builds, so it must be set before child
        /// controls are created.
        /// </summary>
        public TabStripContentMode ContentMode
        {
            get
            {
                object o = this.ViewState["ContentMode"];
                if (null == o)
                    return TabStripContentMode.RenderAllTabs;
                return (TabStripContentMode)o;
            }
            set
            {
                this.ViewState["ContentMode"] = value;
            }
        }
        /// <summary>
        /// On postback, a numeric value in the hidden field wins; for example "2" gives 2.
        /// Otherwise the result is the first tab with Active true. With none active, it marks tab 0
        /// Active as a side effect and returns 0. With no tabs, it returns 0.
        /// </summary>
        public int ActiveTabIndex
        {
            get
            {
                if (this.Page != null && this.Page.IsPostBack)
                {
                    HiddenField ActiveTabIndex = (HiddenField)this.FindControl("hidActive");
                    int p = 0;
                    if (int.TryParse(ActiveTabIndex.Value, out p))
                        return p;
                }

                for (int i = 0; i < this.tabs.Count; i++)
                {
                    Tab t = tabs[i];
                    if (t.Active)
                        return i;
                }
                if (this.tabs.Count > 0)
                {
                    this.tabs[0].Active = true;
                }
                return 0;
            }
        }

        /// <summary>
        /// Tabs declared inside the markup fill this collection.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        public TabCollection Tabs
        {
            get
            {
                return tabs;
            }
            set
            {
                tabs = value;
            }
        }

        /// <summary>
        /// The include is registered once per page by its key, so several strips share one script.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            IncludeCSSLink();
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(JSINCLUDE_NAME))
                this.Page.ClientScript.RegisterClientScriptInclude(JSINCLUDE_NAME,
                    this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GarneRel.RaldaRel.WebControls.TabStrip.Tab.js"));
           
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            CreateControlHierarchy();
        }

        /// <summary>
        /// For n tabs the header row holds 2n+1 cells: a spacer, tab 0, a spacer, tab 1, and so on,
        /// then a final spacer at 100% width. For example, 3 tabs give 7 cells, with the tabs at 1,
        /// 3 and 5, which is why Render treats odd indexes as tabs.
        /// </summary>
        private void CreateControlHierarchy()
        {
            Table tableHeader = new Table();
            tableHeader.ID = "TabHeader"; 
 
            TableRow row = new TableRow();
            tableHeader.Rows.Add(row); 

            for (int i = 0; i < tabs.Count; i++)
            {
                row.Cells.Add(CreateDummyCell());

                Tab t = tabs[i];
                TableCell cell = new TableCell();
                // Only MultiView mode gets LinkButtons; Render takes cell.Controls[0] from these
                // cells to build their postback reference.
                if (TabStripContentMode.RenderAllTabs != this.ContentMode)
                {
                    LinkButton lb = new LinkButton();
                    lb.ID = string.Format("TabLink_{0}", i);
                    lb.CssClass = "NoDecorationText";
                    lb.Text = t.TabTitle;
                    lb.Click += new EventHandler(Tab_Click);
                    cell.Controls.Add(lb);
                }
                else
                {
                    Label t1 = new Label();
                    t1.Text = t.TabTitle;
                    cell.Controls.Add(t1);
                }
                row.Cells.Add(cell);    
            }
            TableCell dumCell = CreateDummyCell();
            dumCell.Width = Unit.Percentage(100);
            row.Cells.Add(dumCell);

            Panel tabCanvas = new Panel();
            tabCanvas.ID = "ContentPanel";
            if (TabStripContentMode.RenderAllTabs == this.ContentMode)
            {
                Table tableContent = new Table();
                tableContent.ID = "ContentTable";
                    TableRow rowContent = new TableRow();
                    tableContent.Rows.Add(rowContent); 
                for (int i = 0; i < tabs.Count; i++)
                {
                    TableCell cell = new TableCell();
                    // Adding the Tab here moves it from the Tabs collection's markup position into
                    // this control's own tree.
                    cell.Controls.Add(tabs[i]);
                    rowContent.Cells.Add(cell); 
                }
                tabCanvas.Controls.Add(tableContent);
            }
            else
            {
                // Each Tab goes into its own View in the same order as Tabs, so view index i
                // matches tab i.
                MultiView activeMultiView = new MultiView();
                activeMultiView.ID = "TabContentMuiltView";
                for (int i = 0; i < tabs.Count; i++)
                {
                    View mv = new View();
                    mv.Controls.Add(tabs[i]);
                    activeMultiView.Controls.Add(mv);
                    // The last Active tab wins. With none active, the first view is shown, as the
                    // header marks the first tab active.
                    if (tabs[i].Active)
                    {
                        activeMultiView.ActiveViewIndex = i;
                    }
                }
                if (activeMultiView.ActiveViewIndex < 0 && tabs.Count > 0)
                    activeMultiView.ActiveViewIndex = 0;
                tabCanvas.Controls.Add(activeMultiView);
            }


            // The header table must be Controls[0] and the content panel Controls[1]; Render and
            // Tab_Click index them that way.
            this.Controls.Add(tableHeader);
            this.Controls.Add(tabCanvas);

            HiddenField hidActiveTab = new HiddenField();
            hidActiveTab.ID = "hidActive";
            this.Controls.Add(hidActiveTab); 
        }

        /// <summary>
        /// Matches the clicked link by title text, not by index, so tabs sharing a title all become
        /// Active and the last one sets the view. Controls[1].Controls[0] is the MultiView only in
        /// MultiView mode, the only mode that attaches this handler.
        /// </summary>
        private void Tab_Click(object sender, EventArgs e)
        {
            MultiView tabContent = (MultiView)this.Controls[1].Controls[0];
            LinkButton lb = (LinkButton)sender;
            for (int i = 0; i < tabs.Count; i++)
            {
                Tab t = tabs[i];
                if (lb.Text == t.TabTitle)
                {
                    t.Active = true;
                    tabContent.ActiveViewIndex = i;
                }
                else
                {
                    t.Active = false;
                }
            }
        }

        private TableCell CreateDummyCell()
        {
            TableCell cell = new TableCell();
            cell.Text = "&nbsp;";

            return cell;
        }

        /// <summary>
        /// The script assigns the three colours to the TabHelper object from the included script
        /// and defines setActiveIndex to write into this strip's hidden field.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            HiddenField hidActiveTab = (HiddenField)this.FindControl("hidActive");


            string script = string.Format("TabHelper.MouseOverColor='{0}';\n TabHelper.InactiveColor='{1}';\n TabHelper.ActiveColor='{2}';\n"
                                          , TabHoverBackColor
                                          , TabInactiveBackColor
                                          , TabActiveBackColor);
            script += "TabHelper.setActiveIndex = function(tabIndex) {\n";
            script += string.Format("var hidActive = document.getElementById('{0}');\n", hidActiveTab.ClientID);
            script += "hidActive.value = tabIndex;\n}\n";
            // The key is fixed per page type, so with several TabStrips only the first one's
            // script block is registered; a click writes its index into its own strip's hidden
            // field (Tab.js).
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page),
                "TabScript_Dynamic", script,true  );

        }

        /// <summary>
        /// These changes are made after view state is saved, so they are not persisted and are
        /// reapplied on every request.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            Table headerTable = (Table)this.Controls[0];
            headerTable.CellSpacing = 0;
            headerTable.CellPadding = 0;
            headerTable.CssClass = "Tabs";
            int tabIndex = 0;
            for (int i = 0; i < headerTable.Rows[0].Cells.Count; i++)
            {
                TableCell cell = headerTable.Rows[0].Cells[i];

                // Odd cells are tabs; tabIndex counts them, so cell 3 is tab 1.
                if (i % 2 == 1)
                {
                    if (this.ActiveTabIndex == tabIndex)
                    {
                        cell.CssClass = "TabActive";
                        cell.Style.Add("background-color", TabActiveBackColor);
                    }
                    else
                    {
                        cell.CssClass = "TabInactive";
                        cell.Style.Add("background-color", TabInactiveBackColor);
                    }
                    cell.Attributes.Add("onmouseover", "TabHelper.mouseOver(this)");
                    cell.Attributes.Add("onmouseout", "TabHelper.mouseOut(this)");
                    // In RenderAllTabs mode the click is handled in the browser with the tab's
                    // index. Otherwise it posts back through the cell's LinkButton, so clicking
                    // anywhere in the cell acts like clicking the link.
                    cell.Attributes.Add("onclick",
                        TabStripContentMode.RenderAllTabs == this.ContentMode
                        ?
                        string.Format("TabHelper.onTabClick(this,{0})", tabIndex)
                        :
                        this.Page.ClientScript.GetPostBackEventReference((LinkButton)cell.Controls[0], "")
                        );
                    tabIndex++;

                }
                else
                {
                    cell.CssClass ="TabDummy";
                }
                cell.Style.Add("border-color", TabBorderColor);
            }


            Panel canvasPanel = (Panel)this.Controls[1];
            canvasPanel.CssClass ="TabCanvas";
            canvasPanel.Style.Add("border-color", TabBorderColor);
            canvasPanel.Style.Add("background-color", TabActiveBackColor);

            // Only the active tab's cell is displayed; the others stay in the page but are hidden.
            if (TabStripContentMode.RenderAllTabs == this.ContentMode)
            {
                Table contentTable = (Table)canvasPanel.Controls[0];
                TableRow rowContent = contentTable.Rows[0];
                for (int i = 0; i < rowContent.Cells.Count; i++)
                {
                    rowContent.Cells[i].Style.Add("display",
                        (this.ActiveTabIndex == i ? "inline" : "none")); 
                }
            }

            base.Render(writer);
        }
 

        /// <summary>
        /// Needs a head element with runat=server. The link is inserted first in the head, and its
        /// fixed ID lets the FindControl check skip adding it again when another strip already did.
        /// </summary>
        private void IncludeCSSLink()
        {
            if (this.Page.Header == null)
                throw new ArgumentException("TabStrip requires Page.Header to be not null. Please add runat=server attribute to <head> element.");

            if (this.Page.Header.FindControl(STYLESHEET_NAME) == null)
            {

                LiteralControl script = new LiteralControl(string.Format(@"<link href='{0}' rel='stylesheet' type='text/css'>"
                    , this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "GarneRel.RaldaRel.WebControls.TabStrip.TabStrip.css")));
                script.ID = STYLESHEET_NAME;
                this.Page.Header.Controls.AddAt(0, script);
            }
        }

        public class TabCollection : System.Collections.Generic.List<Tab> { }
    }
    /// <summary>
    /// RenderAllTabs is 0, so it is also ContentMode's default when nothing is stored.
    /// </summary>
    public enum TabStripContentMode
    {
        RenderAllTabs = 0,
        MultiView
    }
 
}
