/*
 * Settings control for the module; DNN calls LoadSettings when the settings page is shown and
 * UpdateSettings when it is saved. Each method wraps its body in a try block and passes any
 * exception to Exceptions.ProcessModuleLoadException, which reports the failure within the module
 * instead of failing the whole page.
 */
namespace DotNetNuke.Modules.RalnoRen {
	using System;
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
    ///     The Settings class manages Module Settings
    /// </summary>
    public class Settings : RalnoRenSettingsBase {

        #region Base Method Implementations

        public override void LoadSettings()
        {

            try
            {
                // Page.IsPostBack is false only on the first request to the settings page.
                if ((Page.IsPostBack == false))
                {
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }


        public override void UpdateSettings()
        {
            try
            {
                ModuleController mc = new ModuleController();
            }
            catch (Exception exc)
            {
                //Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        #endregion
    }
}
