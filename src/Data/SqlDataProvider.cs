/*
 * Holds the SQL Server provider settings for this module, read once in the constructor from the
 * default entry of the DNN "data" provider configuration. DataProvider.Instance creates this type
 * by its assembly-qualified name through reflection, so the public parameterless constructor must
 * stay. The owner and qualifier values are normalised so that NamePrefix can join them directly
 * with the module qualifier.
 */
namespace DotNetNuke.Modules.RalnoRen.Data
{
    using System;
    using System.Data.SqlClient;
    using DotNetNuke;
    using DotNetNuke.Framework.Providers;
    using DotNetNuke.Common;
    using DotNetNuke.Common.Utilities;

	public class SqlDataProvider : DataProvider {
		
		#region Private Members		

		private const string ProviderType = "data";
		/// <summary>
		/// Last part of NamePrefix; with owner "dbo." and qualifier "dnn_" the prefix becomes
		/// "dbo.dnn_RalnoRen_".
		/// </summary>
		private const string ModuleQualifier = "RalnoRen_";

		private readonly ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(ProviderType);
		private readonly string _connectionString;
		private readonly string _providerPath;
		private readonly string _objectQualifier;
		private readonly string _databaseOwner;
		#endregion
		#region Constructors
		public SqlDataProvider() {
			// Read the configuration specific information for this provider
			Provider objProvider = ((Provider)(_providerConfiguration.Providers[_providerConfiguration.DefaultProvider]));

			//Read the attributes for this provider

			//Get Connection string from web.config
			_connectionString = Config.GetConnectionString();

			// An empty site connection string falls back to the provider's connectionString
			// attribute.
			if (String.IsNullOrEmpty(_connectionString))
			{
				// Use connection string specified in provider
				_connectionString = objProvider.Attributes["connectionString"];
			}

			_providerPath = objProvider.Attributes["providerPath"];
			_objectQualifier = objProvider.Attributes["objectQualifier"];

			// Adds the missing separator, so "dnn" becomes "dnn_", while "dnn_" and an empty or
			// null value stay as they are.
			if (!String.IsNullOrEmpty(_objectQualifier) && _objectQualifier.EndsWith("_", StringComparison.Ordinal) == false) {
				_objectQualifier += "_";
			}

			_databaseOwner = objProvider.Attributes["databaseOwner"];

			if (!String.IsNullOrEmpty(_databaseOwner) && _databaseOwner.EndsWith(".", StringComparison.Ordinal) == false) {
				_databaseOwner += ".";
			}
		}

		#endregion

		#region Properties

		public string ConnectionString { get { return _connectionString; } }
		public string ProviderPath { get { return _providerPath; } }
		public string ObjectQualifier { get { return _objectQualifier; } }
		public string DatabaseOwner { get { return _databaseOwner; } }
		/// <summary>
		/// A null owner or qualifier counts as empty in concatenation, which gives just
		/// "RalnoRen_".
		/// </summary>
		private string NamePrefix { get { return DatabaseOwner + ObjectQualifier + ModuleQualifier; } }
		#endregion

		#region Private Methods 
        private static object GetNull(object Field) {
            return Null.GetNull(Field, DBNull.Value);
        }

		#endregion
	}
}
