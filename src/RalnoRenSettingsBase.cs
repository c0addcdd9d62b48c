namespace DotNetNuke.Modules.RalnoRen {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using DotNetNuke.Entities.Users;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Entities.Modules;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Common.Utilities;
    using DotNetNuke.Services.Localization;
    
    /// <summary>
    ///     A ModuleSettingsBase base class for all DotNetNuke modules within the RalnoRen module
    /// </summary> 
    public class RalnoRenSettingsBase : ModuleSettingsBase {	
    }    
}
