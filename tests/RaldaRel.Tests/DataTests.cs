/*
 * Checks stored templates and dimension measures through the data layer, running each body in the
 * web application's domain via AspNetHost.Web.Run. Template names carry a GUID so they never clash
 * with earlier runs, and each test deletes what it adds once its checks pass.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using RaldaRel.OpenSource.Core;
using Xunit;

namespace RaldaRel.Tests
{
    /// <summary>Templates and measures through SqlClient, the SQL Server stand-in and MariaDB.</summary>
    public class DataTests
    {
        [Fact]
        public void TemplateIsAddedReadUpdatedAndDeleted()
        {
            AspNetHost.Web.Run(() =>
            {
                string name = "T" + Guid.NewGuid().ToString("N");
                int id = DbTemplate.Add(name, "<subject>Hi</subject>Hello %Name%");
                Assert.True(id > 0);
                DbTemplate template = DbTemplate.Get(name);
                Assert.Equal(id, template.TemplateId);
                Assert.Equal("<subject>Hi</subject>Hello %Name%", template.Template);
                Assert.Contains(DbTemplate.GetAll(), t => t.Name == name);

                DbTemplate.Update(name, "changed");
                // A template added without a host is expected to be the one read back for
                // SiteNavigation.DefaultHost.
                Assert.Equal("changed", DbTemplate.Get(SiteNavigation.DefaultHost, name).Template);

                DbTemplate.Delete(name);
                Assert.DoesNotContain(DbTemplate.GetAll(), t => t.Name == name);
            });
        }

        [Fact]
        public void TemplateIsWrittenToTheSiteFolderAndRewrittenAfterAnUpdate()
        {
            AspNetHost.Web.Run(() =>
            {
                string name = "F" + Guid.NewGuid().ToString("N");
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                DbTemplate.Add(name, "first");
                string file = new DbTemplate(folder).GetFile(name);
                // Path.Combine returns its second argument when that argument is rooted, so with
                // folder an absolute temp path the expected file is folder, then DefaultHost, then
                // name, and the template path drops out.
                Assert.Equal(Path.Combine(Path.Combine(Path.Combine(Utils.GetTemplatePath(), folder), SiteNavigation.DefaultHost), name), file);
                Assert.Equal("first", File.ReadAllText(file));

                // Setting the file's write time a day back makes it older than the update that
                // follows; GetFile is then expected to return the file rewritten with the new
                // text.
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-1));
                DbTemplate.Update(name, "second");
                Assert.Equal("second", File.ReadAllText(new DbTemplate(folder).GetFile(name)));
                DbTemplate.Delete(name);
                Assert.Null(new DbTemplate(folder).GetFile(name));
            });
        }

        [Fact]
        public void MissingTemplateAndDuplicateNameAreReported()
        {
            AspNetHost.Web.Run(() =>
            {
                Assert.Null(DbTemplate.Get("no such template"));
                string name = "D" + Guid.NewGuid().ToString("N");
                DbTemplate.Add(name, "x");
                // A second Add of the same name is expected to surface as a SqlException whose
                // message contains Duplicate.
                var e = Assert.Throws<SqlException>(() => DbTemplate.Add(name, "y"));
                Assert.Contains("Duplicate", e.Message);
                Assert.Throws<SqlException>(() => DbTemplate.Update("no such template", "z"));
                DbTemplate.Delete(name);
            });
        }

        [Fact]
        public void DimensionMeasuresAreAddedUpdatedAndDeleted()
        {
            AspNetHost.Web.Run(() =>
            {
                // The name is m plus up to five digits of the tick count, for example a count of
                // 123456789 gives m56789; a negative count gives a minus sign.
                string name = "m" + Environment.TickCount % 100000;
                int id = Measure_Dimension.Add(name, 7);
                Measure added = Measure_Dimension.GetAll().Single(m => m.Id == id);
                Assert.Equal(name, added.MeasureName);
                Assert.Equal(7, added.SortOrder);

                // Only the new name is checked after the update; the sort order 3 is not read
                // back.
                Measure_Dimension.Update(id, name + "x", 3);
                Assert.Equal(name + "x", Measure_Dimension.GetAll().Single(m => m.Id == id).MeasureName);

                Measure_Dimension.Delete(id);
                Assert.DoesNotContain(Measure_Dimension.GetAll(), m => m.Id == id);
            });
        }
    }
}
