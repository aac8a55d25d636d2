/*
 * Numbers four product types from 1 to 4, and none is 0.
 */
namespace RaldaRel.OpenSource.Core
{
    public enum ProductTypeEnum
    {
        // Fields
        GiftCertificate = 3,
        General = 1,
        LicenseKeyAutoGen = 4,
        RegistrationCodeAutoGen = 2
    }
}
