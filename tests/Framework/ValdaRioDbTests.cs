/*
 * Tests of the local points database (Dapper.ValdaRioDb) on a temporary SQLite file: points are
 * credited, copied, cleared, paged and deleted the way the host's forms and pay handler do it.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Xunit;

namespace PluginHost.Tests
{
    public class ValdaRioDbTests
    {
        [Fact]
        public void CreditsCopiesClearsPagesAndDeletesPoints()
        {
            Host.OnNewDatabase(() =>
            {
                Assert.Equal(5, ValdaRioDb.UpdateExtcredits(10001, 3, 5));
                Assert.Equal(12, ValdaRioDb.UpdateExtcredits(10001, 3, 7));
                ValdaRioDb.UpdateExtcredits(10002, 3, 1);

                Assert.Equal(2, ValdaRioDb.CopyExtcredits(3, 4L));
                Assert.Equal(2, ValdaRioDb.ClearExtcredits(3L));

                List<Extcredits> page = ValdaRioDb.GetExtcreditsPage("E4", "ASC", 1, 30);
                Assert.Equal(new[] { "10002:0:1", "10001:0:12" }, page.Select(t => t.QQ + ":" + t.Extcredits3 + ":" + t.Extcredits4));
                Assert.Single(ValdaRioDb.GetExtcreditsPage("Id", "desc", 2, 1));

                var eids = new List<long> { 0 };
                Assert.Equal(2, ValdaRioDb.GetExtcreditsCount(eids));
                Assert.Equal(2, ValdaRioDb.DeleteExtcredits(eids));
                Assert.Equal(0, ValdaRioDb.GetExtcreditsCount());
                Assert.Null(ValdaRioDb.GetValdaRioMessage());
            });
        }
    }
}
