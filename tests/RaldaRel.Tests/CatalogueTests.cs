/*
 * Checks, inside the web application's domain, what the demo store's catalogue data is expected to
 * hold: the referral sources in order, product counts per category and the values of one shirt's
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Referrals, category statistics and product attributes (J23) in the demo store.</summary>
    public class CatalogueTests
    {
        [Fact]
        public void ReferralsCategoryStatisticsAndAvailableAttributeValues()
        {
            AspNetHost.Web.Run(() =>
            {
                Assert.Equal(new[] { "Search engine", "Friend", "Magazine" }, new Referral().GetAll().Select(r => r.Source));

                CategoryStatistics apparel = CategoryStatistics.Get(1);
                Assert.Equal(1, apparel.ProductCount);
                Assert.Equal(2, CategoryStatistics.Get(3).ProductCount);

                ProductAttribute color = Product.Load("SHIRT-001").ProductAttributes.Single(a => a.Attribute.Name == "Color");
                Assert.Equal(new[] { "Red", "Blue" }, color.Values.Select(v => v.Value));
                // With false only Red is expected out of the two colours, with true both, so the
                // flag alone decides whether Blue is left out.
                Assert.Equal(new[] { "Red" }, color.GetAvailableValues(false).Select(v => v.Value));
                Assert.Equal(2, color.GetAvailableValues(true).Count);
                Assert.Equal(2.5m, Product.Load("SHIRT-001").ProductAttributes.Single(a => a.Attribute.Name == "Size").Values.Single(v => v.Value == "XL").PriceAdjustment);
            });
        }
    }
}
