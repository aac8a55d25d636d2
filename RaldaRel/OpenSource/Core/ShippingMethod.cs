namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// A shipping method offered for a cart or a package: its name and price.
    /// </summary>
    public class ShippingMethod
    {
        private string name;
        private decimal price;

        public string Name
        {
            get { return name; }
        }

        public decimal Price
        {
            get { return price; }
        }

        public ShippingMethod(string name, decimal price)
        {
            this.name = name;
            this.price = price;
        }
    }
}
