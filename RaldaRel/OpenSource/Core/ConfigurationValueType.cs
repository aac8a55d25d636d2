/*
 * Numbers eight configuration value types from 0 to 7, so an unset field holds Boolean.
 */
using System;
namespace RaldaRel.OpenSource.Core
{
    public enum ConfigurationValueType
    {
        // Fields
        Boolean = 0,
        CountryCode = 6,
        CustomType = 3,
        File = 2,
        Int = 7,
        Password = 4,
        ShippingMethodConfig = 5,
        String = 1
    }
}
