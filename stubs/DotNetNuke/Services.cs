// Stand-in for the DotNetNuke host's services: resources read from .resx files, an event log
// kept as a text file in the site, and the rich text editor as a multi-line TextBox.
namespace DotNetNuke.Services.Log.EventLog {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Web.Hosting;

    public class LogInfo {
        internal readonly List<KeyValuePair<string, string>> Properties = new List<KeyValuePair<string, string>>();

        public int LogPortalID { get; set; }
        public string LogPortalName { get; set; }
        public string LogTypeKey { get; set; }

        public void AddProperty(string propertyName, string propertyValue)
        {
            Properties.Add(new KeyValuePair<string, string>(propertyName, propertyValue));
        }
    }

    public class ExceptionLogController {
        public enum ExceptionLogType {
            GENERAL_EXCEPTION
        }

        /// <summary>Appends the entry to App_Data/EventLog.txt in the site.</summary>
        public void AddLog(LogInfo objLogInfo)
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendFormat("{0:s} {1} portal {2} {3}\n", DateTime.Now, objLogInfo.LogTypeKey, objLogInfo.LogPortalID, objLogInfo.LogPortalName);
            foreach (KeyValuePair<string, string> property in objLogInfo.Properties)
            {
                entry.AppendFormat("  {0}: {1}\n", property.Key, property.Value);
            }
            string path = HostingEnvironment.MapPath("~/App_Data/EventLog.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, entry.ToString());
        }
    }
}

namespace DotNetNuke.Services.Exceptions {
    using System;
    using System.Web;
    using System.Web.UI;
    using DotNetNuke.Services.Log.EventLog;

    public class Exceptions {
        /// <summary>Logs the exception and shows its message in place of the module.</summary>
        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            LogInfo log = new LogInfo { LogTypeKey = "MODULE_LOAD_EXCEPTION" };
            log.AddProperty("Exception", exc.ToString());
            new ExceptionLogController().AddLog(log);
            ctrl.Controls.Clear();
            ctrl.Controls.Add(new LiteralControl("<div class=\"error\">" + HttpUtility.HtmlEncode(exc.Message) + "</div>"));
        }
    }
}

namespace DotNetNuke.Services.Localization {
    using System.Web.Hosting;
    using System.Xml;

    public class Localization {
        /// <summary>Reads "key.Text" from the resource file's .resx.</summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            XmlDocument resources = new XmlDocument();
            resources.Load(HostingEnvironment.MapPath(resourceFileRoot + ".resx"));
            // ".Text" is always appended, even to a key that already holds a dot, which DotNetNuke
            // leaves as is. There is also no fallback to other cultures or shared resource files.
            XmlNode value = resources.SelectSingleNode("/root/data[@name='" + key + ".Text']/value");
            return value == null ? null : value.InnerText;
        }
    }
}

namespace DotNetNuke.UI.UserControls {
    using System.Web.UI.WebControls;

    public class TextEditor : TextBox {
        public TextEditor()
        {
            TextMode = TextBoxMode.MultiLine;
        }
    }
}
