namespace DotNetNuke.Modules.RalnoRen.Data
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using DotNetNuke.Framework;
    using DotNetNuke.Common.Utilities;
    using DotNetNuke.Framework.Providers;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Modules.RalnoRen.Components;

    /// <summary>
    /// Base for the module's data access; Instance() supplies the concrete SQL Server provider.
    /// </summary>
    public abstract class DataProvider {
        #region Private Members

        private static DataProvider provider;

        #endregion

        #region Constructors

        /// <summary>
        /// Gets the data provider
        /// </summary>
        /// <returns>an instance of the requested data provider</returns>
        /// <remarks>
        /// This creates a singleton instance of the DataProvider object;
        /// this pattern ensures that only one instance of the provider is
        /// created regardless of the number of modules created. This is 
        /// particularly important when your provider needs to maintain a 
        /// persistent connection to an external datasource.
        /// </remarks>
        public static DataProvider Instance() {
			if (provider == null) {
				// Both flags are true: a missing RalnoRen assembly or type throws here, and the
				// type name is matched ignoring case.
				System.Type objProviderType = System.Type.GetType("DotNetNuke.Modules.RalnoRen.Data.SqlDataProvider,RalnoRen", true, true);
				
				// get an instance of the provider
				provider = (DataProvider) Activator.CreateInstance(objProviderType);
				
				// cache it in framework
				DataCache.SetCache(objProviderType.FullName, provider );
			}
			
			return provider;
		}

        /// <summary>
        /// Opens and returns a new SQL Server connection; the caller owns it and must close or
        /// dispose it.
        /// </summary>
        public static System.Data.IDbConnection GetConnection() {
            ProviderConfiguration objConfig;
            objConfig = ProviderConfiguration.GetProviderConfiguration("data");
            Provider objProvider = ((Provider)(objConfig.Providers[objConfig.DefaultProvider]));
            string _connectionString;
            // An app setting named by the provider's connectionStringName attribute wins;
            // otherwise the provider's own connectionString attribute is used.
            if (((!string.IsNullOrEmpty((objProvider.Attributes["connectionStringName"]))) 
                        && (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[objProvider.Attributes["connectionStringName"]])))) {
                _connectionString = ConfigurationManager.AppSettings[objProvider.Attributes["connectionStringName"]];
            }
            else {
                _connectionString = objProvider.Attributes["connectionString"];
            }
            System.Data.IDbConnection tmpCon = new SqlConnection();
            tmpCon.ConnectionString = _connectionString.ToString();
            tmpCon.Open();
            return tmpCon;
        }

        #endregion
    }

}
