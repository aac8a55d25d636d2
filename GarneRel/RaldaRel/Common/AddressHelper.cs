/*
 * Builds an Address for the store itself from the "storeConfiguration" section. The company name,
 * location, phone and extension come from configuration, and the person name fields are left
 * empty.
 */
using GarneRel.RaldaRel.Common.Object;
using GarneRel.RaldaRel.Common.Configuration;
namespace GarneRel.RaldaRel.Common {
    public static class AddressHelper {
        public static Address GetStoreAddress() {
            StoreConfigurationSection storeConfiguratioin = (StoreConfigurationSection)SqlConfigurationController.GetSection("storeConfiguration");
            Address address = new Address();
            // The person name fields are set to empty strings rather than left unset, because the
            // store has only a company name.
            address.FirstName = address.LastName = "";
            address.CompanyName = storeConfiguratioin.Name;
            address.Address1 = storeConfiguratioin.LocationAddress;
            address.City = storeConfiguratioin.LocationCity;
            address.State = storeConfiguratioin.LocationState;
            address.Zipcode = storeConfiguratioin.LocationZipcode;
            address.Phone = storeConfiguratioin.Phone;
            address.PhoneExt = storeConfiguratioin.PhoneExt;
            // The country is resolved from the configured code by Country.GetFromCodeISO3166.
            address.Country = Country.GetFromCodeISO3166(storeConfiguratioin.LocationCountry);
            return address;
        }
    }
}
