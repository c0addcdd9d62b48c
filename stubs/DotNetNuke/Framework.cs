// Stand-in for the DotNetNuke host's provider configuration and utilities: the "data" provider
// settings and the connection string are read from the application's config file.
namespace DotNetNuke.Framework.Providers {
    using System.Collections;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Xml;

    public class Provider {
        private readonly NameValueCollection _attributes = new NameValueCollection();

        public NameValueCollection Attributes { get { return _attributes; } }
    }

    public class ProviderConfiguration {
        private readonly Hashtable _providers = new Hashtable();

        public string DefaultProvider { get; internal set; }
        public Hashtable Providers { get { return _providers; } }

        /// <summary>Reads the section dotnetnuke/strProvider of the application's config.</summary>
        public static ProviderConfiguration GetProviderConfiguration(string strProvider)
        {
            return (ProviderConfiguration)ConfigurationManager.GetSection("dotnetnuke/" + strProvider);
        }
    }

    /// <summary>Reads &lt;x defaultProvider="…"&gt;&lt;providers&gt;&lt;add name="…" …/&gt;.</summary>
    public class ProviderConfigurationHandler : IConfigurationSectionHandler {
        public object Create(object parent, object context, XmlNode node)
        {
            ProviderConfiguration configuration = new ProviderConfiguration();
            configuration.DefaultProvider = node.Attributes["defaultProvider"].Value;
            foreach (XmlElement add in node.SelectNodes("providers/add"))
            {
                Provider provider = new Provider();
                foreach (XmlAttribute attribute in add.Attributes)
                {
                    provider.Attributes.Add(attribute.Name, attribute.Value);
                }
                configuration.Providers.Add(add.GetAttribute("name"), provider);
            }
            return configuration;
        }
    }
}

namespace DotNetNuke.Common.Utilities {
    using System;
    using System.Collections;
    using System.Configuration;

    public class Config {
        public static string GetConnectionString()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["SiteSqlServer"];
            return setting == null ? null : setting.ConnectionString;
        }
    }

    public class DataCache {
        private static readonly Hashtable Cache = Hashtable.Synchronized(new Hashtable());

        public static void SetCache(string cacheKey, object objObject)
        {
            Cache[cacheKey] = objObject;
        }
    }

    public class Null {
        public static object GetNull(object objField, object objDBNull)
        {
            // Only null and DBNull give objDBNull here. DotNetNuke's GetNull also maps its own
            // sentinel values, such as -1 for an int or DateTime.MinValue, to objDBNull.
            return objField == null || objField == DBNull.Value ? objDBNull : objField;
        }
    }
}
