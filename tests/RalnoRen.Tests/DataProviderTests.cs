namespace DotNetNuke.Modules.RalnoRen.Tests {
    using DotNetNuke.Modules.RalnoRen.Data;
    using Xunit;

    public class DataProviderTests {
        // The provider is created by name from the RalnoRen assembly, once, from the "data" provider settings.
        [Fact]
        public void InstanceReadsTheDataProviderSettingsOnce()
        {
            SqlDataProvider provider = Assert.IsType<SqlDataProvider>(DataProvider.Instance());

            Assert.Equal("dnn_", provider.ObjectQualifier);
            Assert.Equal("dbo.", provider.DatabaseOwner);
            Assert.Equal("Server=(local);Database=Site;Integrated Security=True", provider.ConnectionString);
            Assert.Equal("~\\Providers\\DataProviders\\SqlDataProvider\\", provider.ProviderPath);
            Assert.Same(provider, DataProvider.Instance());
        }
    }
}
