/*
 * Abstract user control base that holds a Product for derived controls to display.
 */
using System.Web.UI;

using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.Common
{
    public abstract class ProductSummaryUserControl : UserControl
    {
        private Product product;
        public Product Product
        {
            get { return product; }
            set { product = value; } 
        }
    }
}
