/*
 * Checks content blocks and ship estimates, running each test body in the web application's domain
 * through AspNetHost.Web.Run, so a failed assertion comes back with its whole text. Block names
 * carry a GUID so they never meet rows from earlier runs.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Content blocks and ship estimates through LINQ to SQL (J22).</summary>
    public class BlockTests
    {
        [Fact]
        public void BlockIsCreatedByNameReadUpdatedAndDeleted()
        {
            AspNetHost.Web.Run(() =>
            {
                string name = "B" + Guid.NewGuid().ToString("N");
                Assert.Null(Block.GetByName(name));
                // Given a template, GetByName is expected to add the block when the name is
                // unknown and give it a positive id; type 3 reads back as Html.
                Block created = Block.GetByName(name, new Block { BlockTypeId = 3, Name = name, Data = XElement.Parse("<html>hi</html>") });
                Assert.True(created.BlockId > 0);
                Assert.Equal("Html", Block.GetById(created.BlockId).BlockType.Type);

                created.Data = XElement.Parse("<html>changed</html>");
                created.Update();
                Assert.Equal("changed", Block.GetById(created.BlockId).Data.Value);
                Assert.Equal(1, Block.GetBlockIdByBlockReferenceName("WelcomeText"));

                Block.Delete(created.BlockId, null);
                // Clearing the cache first means the null must come from the store, not from an
                // entry the earlier lookups left.
                Block.ClearCache();
                Assert.Null(Block.GetByName(name));
            });
        }

        [Fact]
        public void ReferencedOrContainedBlockIsNotDeletedAndAContainerDeletesItsContent()
        {
            AspNetHost.Web.Run(() =>
            {
                // Block 1, which the WelcomeText reference resolves to in the test above, is
                // expected to refuse deletion and stay.
                Assert.False(Block.Delete(1, null));
                Assert.NotNull(Block.GetById(1));

                string name = "C" + Guid.NewGuid().ToString("N");
                Block inner = Block.GetByName(name + "i", new Block { BlockTypeId = 3, Name = name + "i", Data = XElement.Parse("<html>in</html>") });
                Block container = Block.GetByName(name, new Block { BlockTypeId = 1, Name = name,
                    Data = Utils.ToXElement(new BlockContainerData { Content = Block.GetTokenized(inner.BlockId) }) });
                // The inner block sits in the container's content as its token, so deleting it
                // must fail and leave that content unchanged.
                Assert.False(Block.Delete(inner.BlockId, null));
                Assert.Equal(Block.GetTokenized(inner.BlockId), container.ToBlockContainerData().Content);

                Assert.True(Block.Delete(container.BlockId, null));
                Block.ClearCache();
                // Deleting the container is expected to remove its inner block too.
                Assert.Null(Block.GetByName(name + "i"));
            });
        }

        [Fact]
        public void ShipEstimateIsDeleted()
        {
            AspNetHost.Web.Run(() =>
            {
                using (RENBELIXDataContext dc = RENBELIXDataContext.GetDataContext())
                {
                    var estimate = new ShipEstimate { Estimate = "Ships in a month", LeadTimeDays = 30 };
                    dc.ShipEstimates.InsertOnSubmit(estimate);
                    dc.SubmitChanges();
                    ShipEstimate.Delete(estimate.ShipEstimateId);
                }
                // A new data context reads the table afresh, so the check does not rest on objects
                // the first context tracks.
                using (RENBELIXDataContext dc = RENBELIXDataContext.GetDataContext())
                    Assert.DoesNotContain(dc.ShipEstimates.ToList(), e => e.Estimate == "Ships in a month");
            });
        }
    }
}
