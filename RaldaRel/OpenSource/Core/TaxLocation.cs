namespace RaldaRel.OpenSource.Core
{
    /// <summary>
    /// Where an order is taxed: the country's ISO 3166 code, the state and the zip code of its address.
    /// </summary>
    public class TaxLocation
    {
        private string country;
        private string state;
        private string zipcode;

        public string Country
        {
            get { return country; }
        }

        public string State
        {
            get { return state; }
        }

        public string Zipcode
        {
            get { return zipcode; }
        }

        public TaxLocation(string country, string state, string zipcode)
        {
            this.country = country;
            this.state = state;
            this.zipcode = zipcode;
        }
    }
}
