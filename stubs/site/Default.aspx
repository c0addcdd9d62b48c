<%@ Page Language="C#" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules" %>
<%@ Import Namespace="DotNetNuke.Entities.Modules.Actions" %>
<script runat="server">
    // The host's page for one module, as the DotNetNuke stand-in's site: loads the module's
    // control whose key is ?ctl (none: View) from its manifest, shows its actions as links,
    // and calls LoadSettings and UpdateSettings on a settings control.
    private ModuleSettingsBase settings;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        XmlDocument manifest = new XmlDocument();
        manifest.Load(Server.MapPath("~/DesktopModules/RalnoRen/RalnoRen.dnn"));
        string key = Request.QueryString["ctl"] ?? "";
        foreach (XmlNode moduleControl in manifest.SelectNodes("//moduleControl"))
        {
            if (moduleControl.SelectSingleNode("controlKey").InnerText != key)
            {
                continue;
            }
            Control module = LoadControl("~/" + moduleControl.SelectSingleNode("controlSrc").InnerText);
            module.ID = "module";
            content.Controls.Add(module);
            if (module is IActionable)
            {
                foreach (ModuleAction action in ((IActionable)module).ModuleActions)
                {
                    actions.Controls.Add(new HyperLink { Text = action.Title, NavigateUrl = action.Url });
                }
            }
            settings = module as ModuleSettingsBase;
            update.Visible = settings != null;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (settings != null)
        {
            settings.LoadSettings();
        }
    }

    protected void update_Click(object sender, EventArgs e)
    {
        settings.UpdateSettings();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>RalnoRen</title></head>
<body>
    <form id="form" runat="server">
        <div><asp:PlaceHolder ID="actions" runat="server" /></div>
        <asp:PlaceHolder ID="content" runat="server" />
        <asp:LinkButton ID="update" runat="server" Text="Update" Visible="false" OnClick="update_Click" />
    </form>
</body>
</html>
