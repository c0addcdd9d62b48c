// Stand-in for the DotNetNuke host: not the host itself, only the members that src/ calls.
// The portal, the module, the host's SMTP server and the signed-in user come from the
// site's web.config appSettings; sign-in is not rebuilt.
namespace DotNetNuke.Entities.Portals {
    public class PortalSettings {
        public string Email { get; set; }
        public PortalAliasInfo PortalAlias { get; set; }
    }

    public class PortalAliasInfo {
        public string HTTPAlias { get; set; }
    }

    public class PortalInfo {
    }
}

namespace DotNetNuke.Entities.Users {
    public class UserInfo {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }
}

namespace DotNetNuke.Entities.Host {
    using System.Configuration;

    public class Host {
        public static string SMTPServer { get { return ConfigurationManager.AppSettings["SMTPServer"]; } }
        public static string SMTPUsername { get { return ConfigurationManager.AppSettings["SMTPUsername"]; } }
        public static string SMTPPassword { get { return ConfigurationManager.AppSettings["SMTPPassword"]; } }
    }
}

namespace DotNetNuke.Security {
    public enum SecurityAccessLevel {
        Edit
    }
}

namespace DotNetNuke.Entities.Modules {
    using System.Configuration;
    using System.IO;
    using System.Web.UI;
    using DotNetNuke.Entities.Modules.Actions;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Entities.Users;

    public class PortalModuleBase : UserControl {
        private int _nextActionId;

        #region Properties

        public int PortalId { get { return int.Parse(ConfigurationManager.AppSettings["PortalId"]); } }
        public int ModuleId { get { return int.Parse(ConfigurationManager.AppSettings["ModuleId"]); } }
        public int UserId { get { return int.Parse(ConfigurationManager.AppSettings["UserId"]); } }
        public PortalAliasInfo PortalAlias { get { return PortalSettings.PortalAlias; } }

        public UserInfo UserInfo
        {
            get
            {
                return new UserInfo {
                    FirstName = ConfigurationManager.AppSettings["UserFirstName"],
                    LastName = ConfigurationManager.AppSettings["UserLastName"],
                    Email = ConfigurationManager.AppSettings["UserEmail"]
                };
            }
        }

        public PortalSettings PortalSettings
        {
            get
            {
                return new PortalSettings {
                    Email = ConfigurationManager.AppSettings["PortalEmail"],
                    PortalAlias = new PortalAliasInfo { HTTPAlias = ConfigurationManager.AppSettings["PortalAlias"] }
                };
            }
        }

        public string LocalResourceFile
        {
            get { return TemplateSourceDirectory + "/App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }

        #endregion

        #region Methods

        public string EditUrl()
        {
            // Only the current path plus ctl=Edit. DotNetNuke's EditUrl also puts the module id
            // (mid) into the URL.
            return Request.Path + "?ctl=Edit";
        }

        public int GetNextActionID()
        {
            return ++_nextActionId;
        }

        #endregion
    }

    public class ModuleSettingsBase : PortalModuleBase {
        public virtual void LoadSettings()
        {
        }

        public virtual void UpdateSettings()
        {
        }
    }

    public interface IActionable {
        ModuleActionCollection ModuleActions { get; }
    }

    public class ModuleController {
    }
}

namespace DotNetNuke.Entities.Modules.Actions {
    using System.Collections.ObjectModel;
    using DotNetNuke.Security;

    public class ModuleAction {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class ModuleActionCollection : Collection<ModuleAction> {
        /// <summary>
        /// Only the title and URL are kept. The id, command, icon, security level, visibility and
        /// new-window arguments are ignored, while DotNetNuke's collection stores them all on the
        /// action.
        /// </summary>
        public ModuleAction Add(int id, string title, string cmdName, string cmdArg, string icon, string url, bool useActionEvent, SecurityAccessLevel secure, bool visible, bool newWindow)
        {
            ModuleAction action = new ModuleAction { Title = title, Url = url };
            Add(action);
            return action;
        }
    }
}
