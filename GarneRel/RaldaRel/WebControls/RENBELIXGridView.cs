/*
 * Replaces the grid's pager row with a custom pager and can add a leading row-number column. The
 * custom pager has a page-size drop-down, a go-to-page text box, a page-count label and
 * previous/next buttons. OnInit installs the pager template and the number column, but only when
 * AllowPaging is already true at that point, and hooks RowDataBound. The pager controls post back
 * into the grid's two public handlers, which change PageSize or PageIndex. RowDataBound then
 * writes the current values back into those controls and gives the sorted column's header and
 * cells CSS classes.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarneRel.RaldaRel.WebControls
{
    [ToolboxData("<{0}:RENBELIXGridView runat=\"server\"></{0}:RENBELIXGridView>")]
    public class RENBELIXGridView:GridView
    {
        /// <summary>
        /// Comma-separated list; each piece becomes a drop-down item exactly as written, with no
        /// trimming. PageSize's text must match one entry exactly (for example "25", not " 25"),
        /// because RowDataBound selects the item by PageSize's string.
        /// </summary>
        [DefaultValue("10,25,50,100")]
        public string PageSizeList
        {
            get
            {
                object o = this.ViewState["PageSizeList"];
                if (null == o)
                        return "10,25,50,100";
                return (string)o;
            }
            set
            {
                this.ViewState["PageSizeList"] = value;
            }
        }

        /// <summary>
        /// Read only in OnInit, so it must be set before Init (for example in markup) and has no
        /// effect unless AllowPaging is true.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowRowNumber
        {
            get
            {
                object o = this.ViewState["ShowRowNumber"];
                if (null == o)
                    return false;
                return (bool)o;
            }
            set
            {
                this.ViewState["ShowRowNumber"] = value;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (AllowPaging)
            {
                // The template keeps this grid so it can read PageSizeList and attach the grid's
                // handlers to the controls it creates.
                this.PagerTemplate = new RENBELIXPagerTemplate(this);
                if (ShowRowNumber)
                {
                    TemplateField t = new TemplateField();
                    t.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    t.ItemStyle.Width = new Unit(30);
                    t.ItemTemplate = new RowNumberTemplate();
                    // Inserting at 0 shifts every declared column's index by one, which also moves
                    // the cell index the sort styling in gvw_RowDataBound uses.
                    this.Columns.Insert(0, t);
                }
            }
            this.RowDataBound += new GridViewRowEventHandler(gvw_RowDataBound);
        }

        /// <summary>
        /// Going back to page 0 keeps PageIndex in range, because a larger page size can shrink
        /// PageCount. For example, page 10 of size 10 becomes at most page 1 of size 100.
        /// </summary>
        public void ddlPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList d = (DropDownList)sender;
            this.PageSize = int.Parse(d.SelectedValue);
            this.PageIndex = 0;
        }

        /// <summary>
        /// Takes a 1-based page number, so "3" becomes PageIndex 2 when PageCount is at least 3.
        /// Blank, non-numeric, zero or too-large input goes to the first page rather than failing.
        /// </summary>
        public void txtGoToPage_TextChanged(object sender, EventArgs e)
        {
            TextBox input = (TextBox)sender;
            int p;
            if (int.TryParse(input.Text.Trim(), out p) && p > 0 && p <= this.PageCount)
            {
                this.PageIndex = p - 1;
            }
            else
            {
                this.PageIndex = 0;
            }
        }

    
        /// <summary>
        /// Runs for every row, including header and pager rows, of any grid it is attached to.
        /// </summary>
        protected void gvw_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridView g = (GridView)sender;
            if (!string.IsNullOrEmpty(g.SortExpression))
            {
                int i = -1;
                // Takes the first column whose SortExpression equals the grid's. The row-number
                // column has an empty SortExpression, so it never matches while a sort is set.
                foreach (DataControlField field in g.Columns)
                {
                    if (field.SortExpression == g.SortExpression)
                    {
                        i = g.Columns.IndexOf(field);
                        break;
                    }
                }

                if (i > -1)
                {
                    if (e.Row.RowType == DataControlRowType.Header)
                    {
                        e.Row.Cells[i].CssClass = (g.SortDirection == SortDirection.Ascending)
                                                  ? "sortascheaderstyle"
                                                  : "sortdescheaderstyle";
                    }
                    else if (e.Row.RowType == DataControlRowType.DataRow)
                    {
                        // Odd RowIndex gets the alternating class, as the grid's own alternating
                        // rows do.
                        e.Row.Cells[i].CssClass = e.Row.RowIndex%2 == 1
                                                  ? "sortalternatingrowstyle"
                                                  : "sortrowstyle";
                    }
                }
            }
                 

            // Runs after the pager template has been instantiated in the row, so the named
            // controls exist.
            if (e.Row.RowType == DataControlRowType.Pager)
            {
                // FindControl finds these IDs only because RENBELIXPagerTemplate creates them. Renaming
                // either side gives a null and an exception here.
                Label lblTotalNumberOfPages = (Label)e.Row.FindControl("lblTotalNumberOfPages");
                lblTotalNumberOfPages.Text = g.PageCount.ToString();

                TextBox txtGoToPage = (TextBox)e.Row.FindControl("txtGoToPage");
                // Shows the 1-based page, so PageIndex 0 appears as "1".
                txtGoToPage.Text = (g.PageIndex + 1).ToString();

                DropDownList ddlPageSize = (DropDownList)e.Row.FindControl("ddlPageSize");
                ddlPageSize.SelectedValue = g.PageSize.ToString();
            }
        }

        /// <summary>
        /// Fills the row-number column with a label whose text is set only when the row data-binds.
        /// </summary>
        public class RowNumberTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                Label l = new Label();
                l.DataBinding += new EventHandler(BindRowNumber);
                container.Controls.Add(l);
            }

            private void BindRowNumber(object sender, EventArgs e)
            {
                Label l = (Label)sender;
                // The label sits in a cell of the row, so its naming container is the GridViewRow,
                // and the row's naming container is the grid.
                GridViewRow row = (GridViewRow)l.NamingContainer;
                object rowNumber = DataBinder.Eval(row, "RowIndex");
                GridView gv = (GridView)row.NamingContainer;
                // With PageSize 25 on PageIndex 2, RowIndex 0 shows "51.". RowIndex counts within
                // the page; DataItemIndex may already hold the page offset.
                l.Text = string.Format("{0}.", gv.PageSize * gv.PageIndex + Convert.ToInt32(rowNumber) + 1); 
            }
        }

        public class RENBELIXPagerTemplate : ITemplate
        {
            RENBELIXGridView gv;

            public RENBELIXPagerTemplate(RENBELIXGridView gv)
            {
                this.gv = gv;
            }

            /// <summary>
            /// The IDs given here are the names gvw_RowDataBound looks up with FindControl.
            /// </summary>
            public void InstantiateIn(Control container)
            {

                Literal l = new Literal();
                l.Text = "Show rows:";
                container.Controls.Add(l);

                DropDownList ddlpageSize = new DropDownList();
                ddlpageSize.ID = "ddlPageSize";
                ddlpageSize.AutoPostBack = true;

                // Split keeps surrounding spaces, so "10, 25" yields an item " 25".
                foreach (string i in gv.PageSizeList.Split(','))
                {
                    ddlpageSize.Items.Add(i);
                }
                // Handlers are attached each time the template is instantiated, so the grid's
                // handlers receive the postback events.
                ddlpageSize.SelectedIndexChanged += new EventHandler(gv.ddlPageSize_SelectedIndexChanged);
                container.Controls.Add(ddlpageSize);

                l = new Literal();
                l.Text = "&nbsp;Page";
                container.Controls.Add(l);

                TextBox txtGoToPage = new TextBox();
                txtGoToPage.ID = "txtGoToPage";
                txtGoToPage.AutoPostBack = true;
                txtGoToPage.CssClass = "gotopage";
                txtGoToPage.TextChanged += new EventHandler(gv.txtGoToPage_TextChanged);
                container.Controls.Add(txtGoToPage);

                l = new Literal();
                l.Text = "of";
                container.Controls.Add(l);

                Label lblTotalNumberOfPages = new Label();
                lblTotalNumberOfPages.ID = "lblTotalNumberOfPages";
                container.Controls.Add(lblTotalNumberOfPages);

                // "Page" with "Prev" or "Next" is the GridView's own paging command, so the grid
                // itself changes pages for these buttons. The buttons have no Text; only the
                // ToolTip and CssClass describe them.
                Button LinkButton1 = new Button();
                LinkButton1.CommandName = "Page";
                LinkButton1.ToolTip = "Previous Page";
                LinkButton1.CommandArgument = "Prev";
                LinkButton1.CssClass = "previous";
                container.Controls.Add(LinkButton1);

                LinkButton1 = new Button();
                LinkButton1.CommandName = "Page";
                LinkButton1.ToolTip = "Next Page";
                LinkButton1.CommandArgument = "Next";
                LinkButton1.CssClass = "next";
                container.Controls.Add(LinkButton1);

            }
        }
    }
}
