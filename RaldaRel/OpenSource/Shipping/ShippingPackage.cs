namespace RaldaRel.OpenSource.Shipping
{
    /// <summary>
    /// A package to quote: its weight in pounds and where it goes.
    /// </summary>
    public class ShippingPackage
    {
        private decimal weight;
        private string toZipcode;
        private string toState;
        private string toCountryCode;

        public decimal Weight
        {
            get { return weight; }
        }

        public string ToZipcode
        {
            get { return toZipcode; }
        }

        public string ToState
        {
            get { return toState; }
        }

        /// <summary>
        /// The ISO 3166 code of the destination country.
        /// </summary>
        public string ToCountryCode
        {
            get { return toCountryCode; }
        }

        public ShippingPackage(decimal weight, string toZipcode, string toState, string toCountryCode)
        {
            this.weight = weight;
            this.toZipcode = toZipcode;
            this.toState = toState;
            this.toCountryCode = toCountryCode;
        }
    }
}
