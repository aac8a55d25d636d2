/*
 * Extends the standard grid with a custom pager and an optional row-number column, both set up in
 * OnInit and only when AllowPaging is on. The pager holds a page-size drop-down, a go-to-page box,
 * a total-pages label and previous/next buttons. The drop-down and box post back to the grid's
 * public handlers, which change PageSize or PageIndex. On each bind, gvw_RowDataBound looks the
 * pager controls up by the IDs the template gave them and fills them from the grid's current
 * state. It also marks the header and cells of the sorted column with CSS classes. PageSizeList
 * and ShowRowNumber live in ViewState, so they survive postbacks.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace RaldaRel.OpenSource.WebControls
{
    [ToolboxData("<{0}:RENBELIXGridView runat=\"server\"></{0}:RENBELIXGridView>")]
    public class RENBELIXGridView : GridView
    {
        /// <summary>
        /// Each comma-separated entry becomes one drop-down item, used as text and value. The
        /// current PageSize has to be one of them, because the pager row sets SelectedValue to it,
        /// and the drop-down control rejects a value it does not list.
        /// </summary>
        [System.ComponentModel.DefaultValue("10,25,50,100")]
        public string PageSizeList {
            get {
                object o = ViewState["PageSizeList"];
                if (null == o) return "10,25,50,100";
                else return (string)o;
            }
            set {
                ViewState["PageSizeList"] = value;
            }
        }

        /// <summary>
        /// Read only in OnInit and only when AllowPaging is true, so unpaged grids never get the
        /// number column.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowRowNumber {
            get {
                object o = ViewState["ShowRowNumber"];
                if (null == o) return false;
                else return (bool)o;
            }
            set {
                ViewState["ShowRowNumber"] = value;
            }
        }
       

        /// <summary>
        /// The pager template and number column are added during Init, before the grid builds its
        /// rows.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            if(this.AllowPaging){
                base.PagerTemplate = new RENBELIXPagerTemplate(this);
                if (ShowRowNumber) {
                    TemplateField tf = new TemplateField();
                    tf.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                    tf.ItemStyle.Width = new Unit(30);
                    tf.ItemTemplate = new RowNumberTemplate();
                    // Inserting at position 0 shifts every declared column one place right. The
                    // sort styling still finds the right cell because it takes its index from this
                    // same Columns collection.
                    this.Columns.Insert(0, tf);
                }
            }
            // Attached whether or not paging is on, so sort styling also applies to unpaged grids.
            this.RowDataBound += new GridViewRowEventHandler(gvw_RowDataBound);
        }

        /// <summary>
        /// Adds one Label per row and leaves its text empty until that row data-binds.
        /// </summary>
        public class RowNumberTemplate : ITemplate {
            public void InstantiateIn(Control container) {
                Label lbl = new Label();
                lbl.DataBinding += new EventHandler(BindRowNumber);
                container.Controls.Add(lbl);
            }

            /// <summary>
            /// Numbers continue across pages: with PageSize 25 on PageIndex 2, RowIndex 0 shows
            /// "51.". RowIndex counts within the page; DataItemIndex may already hold the page offset.
            /// </summary>
            private void BindRowNumber(object sender, EventArgs e) {
                Label lbl = (Label)sender;
                // The Label's naming container is its GridViewRow, and the row's naming container
                // is the grid itself.
                GridViewRow gviewRow = (GridViewRow)lbl.NamingContainer;
                object oRowNo = DataBinder.Eval(gviewRow, "RowIndex");
                
                GridView tv = ((GridView)(gviewRow.NamingContainer));

                // On the first page, PageIndex 0 leaves just RowIndex + 1, so RowIndex 4 shows
                // "5.".
                lbl.Text = string.Format("{0}.", tv.PageSize * tv.PageIndex + Convert.ToInt32(oRowNo) + 1);

            }
        }

        /// <summary>
        /// Keeps the owning grid so it can read PageSizeList and wire its controls to the grid's
        /// handlers.
        /// </summary>
        public class RENBELIXPagerTemplate : ITemplate {
            private RENBELIXGridView gv;

            public RENBELIXPagerTemplate(RENBELIXGridView gv) {
                this.gv = gv;
            }

            /// <summary>
            /// Only builds empty controls. Their values are filled in later by gvw_RowDataBound,
            /// which finds them through the IDs set here.
            /// </summary>
            public void InstantiateIn(Control container) {
                Literal l = new Literal();
                l.Text = string.Format("{0} :&nbsp;", Resource.ShowRows);
                container.Controls.Add(l);

                DropDownList ddl = new DropDownList();
                ddl.ID = "ddlPageSize";
                ddl.AutoPostBack = true;
                // The default "10,25,50,100" yields four items.
                foreach (string ps in gv.PageSizeList.Split(','))
                {
                    ddl.Items.Add(ps);
                }
                ddl.SelectedIndexChanged += new EventHandler(gv.ddlPageSize_SelectedIndexChanged);
                container.Controls.Add(ddl);

                l = new Literal();
                l.Text = string.Format("&nbsp;{0}&nbsp;", Resource.Page);
                container.Controls.Add(l);

                TextBox txt = new TextBox();
                txt.ID = "txtGoToPage";
                txt.AutoPostBack = true;
                txt.CssClass = "gotopage";
                
                txt.TextChanged += new EventHandler(gv.txtGoToPage_TextChanged);
                container.Controls.Add(txt);

                l = new Literal();
                l.Text = string.Format("&nbsp;{0}&nbsp;", Resource.Of);
                container.Controls.Add(l);

                Label lbl = new Label();
                lbl.ID = "lblTotalNumberOfPages";
                container.Controls.Add(lbl);

                Button btn = new Button();
                // The "Page" command with "Prev" or "Next" is handled by the grid's built-in
                // paging, so no handler is attached.
                btn.CommandName = "Page";
                btn.ToolTip = Resource.PreviousPage;
                btn.CommandArgument = "Prev";
                btn.CssClass = "previous";
                container.Controls.Add(btn);

                btn = new Button();
                btn.CommandName = "Page";
                btn.ToolTip = Resource.NextPage;
                btn.CommandArgument = "Next";
                btn.CssClass = "next";
                container.Controls.Add(btn);


            }
        }
        /// <summary>
        /// Goes back to the first page because the old index may not exist at the new size. For
        /// example, page 10 at size 10 has no match once the size is 100, which leaves a single
        /// page.
        /// </summary>
        public void ddlPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)sender;
            this.PageSize = int.Parse(ddl.SelectedValue);
            this.PageIndex = 0;
        }

        public void txtGoToPage_TextChanged(object sender, EventArgs e) {
            TextBox txt = (TextBox)sender;
            // The entry is 1-based, so 1..PageCount maps to PageIndex 0..PageCount-1, and "3"
            // selects index 2. Empty, non-numeric, zero or too-large input falls back to the first
            // page.
            if (int.TryParse(txt.Text.Trim(), out int pgIdx) && pgIdx > 0 && pgIdx <= this.PageCount)
            {
                this.PageIndex = pgIdx -1;
            }
            else
            {
                this.PageIndex = 0;
            }

        }

        /// <summary>
        /// Raised for every row type, including the header, data rows and the pager row.
        /// </summary>
        protected void gvw_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridView gvw = (GridView)sender;
            var sSortExpression = gvw.SortExpression;

            // Style the header / row cell of the sorted column
            if (!string.IsNullOrEmpty(sSortExpression))
            {
                int iColIndex = -1;
                // Takes the first column whose SortExpression equals the grid's.
                foreach(DataControlField curColumn in gvw.Columns             )
                {                    
                    if ( curColumn.SortExpression == sSortExpression ) {                        
                        iColIndex = gvw.Columns.IndexOf(curColumn);
                        break;
                    }
                }
                if (iColIndex > -1)
                {
                    if (e.Row.RowType == DataControlRowType.Header)
                    {
                        e.Row.Cells[iColIndex].CssClass = gvw.SortDirection == System.Web.UI.WebControls.SortDirection.Ascending ? "sortascheaderstyle" : "sortdescheaderstyle"; ;
                    }
                    else if (e.Row.RowType == DataControlRowType.DataRow)
                    {
                        // Odd RowIndex gets the alternating class, as the grid's own alternating
                        // rows do.
                        e.Row.Cells[iColIndex].CssClass = (e.Row.RowIndex % 2 == 1) ? "sortalternatingrowstyle" : "sortrowstyle";
                    }
                }                
            }

            // Runs on every bind, so the pager shows the page count, page number and size left by
            // the handlers.
            if (e.Row.RowType == DataControlRowType.Pager)
            {

                Label lblTotalNumberOfPages = (Label)e.Row.FindControl("lblTotalNumberOfPages");
                lblTotalNumberOfPages.Text = gvw.PageCount.ToString();

                TextBox txtGoToPage = (TextBox)e.Row.FindControl("txtGoToPage");
                // PageIndex is 0-based, but the box shows it 1-based.
                txtGoToPage.Text = (gvw.PageIndex + 1).ToString();

                DropDownList ddlPageSize = (DropDownList)e.Row.FindControl("ddlPageSize");
                ddlPageSize.SelectedValue = gvw.PageSize.ToString();

            }
        }
    }
}
