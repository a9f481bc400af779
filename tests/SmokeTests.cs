using Xunit;

namespace jalriRen.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void EmptyCatalogueGetsItsTables()
        {
            using (var catalog = new TestCatalog())
            {
                var scanParams = catalog.OpenParams();
                scanParams.Database.CloseDatabase();
                Assert.Equal("Collection", catalog.Scalar("select name from w3_items where id = 1"));
            }
        }
    }
}
