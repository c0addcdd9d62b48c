/*
 * Edit control for one module instance's contact form settings, stored in the per-portal XML file
 * that View's Page_Load creates. Page_Load fills the text boxes and check boxes from that file on
 * the first request only, so posted edits are not replaced before linkupdate_Click runs.
 * linkupdate_Click writes the controls back into contactsettings by child position and saves the
 * file over itself. The file must already exist, which holds once the module has been displayed in
 * View at least once.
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
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Services.Localization;
    using System.Xml;
	
	public class Edit : RalnoRenModuleBase {

        protected System.Web.UI.WebControls.TextBox txtToMail;
        protected System.Web.UI.WebControls.TextBox txtFromMail;
        protected System.Web.UI.WebControls.TextBox txtBCCMail;
        protected System.Web.UI.WebControls.TextBox txtSubject;
        protected System.Web.UI.WebControls.TextBox txtreplysubject;
        protected System.Web.UI.WebControls.CheckBox chksendreply;
        protected System.Web.UI.WebControls.CheckBox captcha;
        protected System.Web.UI.WebControls.CheckBox checkdnnsmtp;
        protected System.Web.UI.WebControls.TextBox txtsmtpserver;
        protected System.Web.UI.WebControls.TextBox txtsmtpusername;
        protected System.Web.UI.WebControls.TextBox txtsmtppassword;
        protected System.Web.UI.WebControls.TextBox txtsmtpport;
        protected System.Web.UI.WebControls.CheckBox checkuseSSL;
        protected DotNetNuke.UI.UserControls.TextEditor txtreplymail;
        protected System.Web.UI.WebControls.LinkButton linkupdate;

        #region Event Handlers

        /// <summary>
        /// InitializeComponent attaches Page_Load to the Load event; without this call the form
        /// would never be filled from the file.
        /// </summary>
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
		///<summary>
		///Required method for designer support - do not modify
		///the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		#endregion

        private void Page_Load(object sender, System.EventArgs e) {
            // Only the first request loads values; on a postback the controls keep what the user
            // typed.
            if (!(IsPostBack))
            {
                int portalid = base.PortalId;
                int moduleid = base.ModuleId;
                string applicationpath = Request.PhysicalApplicationPath;
                string dir = "Portals\\" + portalid.ToString();
                // Same path that View builds: for portal 0, module 385 and application root
                // C:\site\, this is C:\site\Portals\0\contactformdata-0-385-.xml.
                string path = applicationpath.ToString() + dir.ToString() + "\\contactformdata-" + portalid.ToString() + "-" + moduleid.ToString() + "-.xml";

                XmlDocument xmldoc = new XmlDocument();
                // XmlDocument.Load throws if the file is missing.
                xmldoc.Load(path.ToString());

                // Values are read by tag name, so each tag must be present; indexing an empty node
                // list returns null, and reading InnerText from it throws.
                string tomail = xmldoc.GetElementsByTagName("tomail")[0].InnerText;
                string frommail = xmldoc.GetElementsByTagName("frommail")[0].InnerText;
                string bccmail = xmldoc.GetElementsByTagName("bccmail")[0].InnerText;
                string subject = xmldoc.GetElementsByTagName("subject")[0].InnerText;
                string replysubject = xmldoc.GetElementsByTagName("Replysubject")[0].InnerText;
                string sendreply = xmldoc.GetElementsByTagName("reply")[0].InnerText;
                string replytext = xmldoc.GetElementsByTagName("replytext")[0].InnerText;
                string displaycaptcha = xmldoc.GetElementsByTagName("showcaptcha")[0].InnerText;
                string usedDNNsmtp = xmldoc.GetElementsByTagName("UseDNNsmpt")[0].InnerText;
                string smtpserver = xmldoc.GetElementsByTagName("SMTPServer")[0].InnerText;
                string smtpusername = xmldoc.GetElementsByTagName("SMTPUsername")[0].InnerText;
                string smtppassword = xmldoc.GetElementsByTagName("SMTPPassword")[0].InnerText;
                string smtpport = xmldoc.GetElementsByTagName("SMTPPort")[0].InnerText;
                string smtpUseSSL = xmldoc.GetElementsByTagName("SMTPSSL")[0].InnerText;

                txtBCCMail.Text = bccmail.ToString();
                txtToMail.Text = tomail.ToString();
                txtFromMail.Text = frommail.ToString();
                txtreplymail.Text = replytext.ToString();
                txtsmtpserver.Text = smtpserver.ToString();
                txtsmtpusername.Text = smtpusername.ToString();
                txtsmtppassword.Text = smtppassword.ToString();
                txtsmtpport.Text = smtpport.ToString();

                txtreplysubject.Text = replysubject.ToString();
                txtSubject.Text = subject.ToString();

                // Flags are stored as text; only exactly "1" checks a box, and any other value,
                // including an empty one, leaves it unchecked.
                if (sendreply == "1")
                {
                    chksendreply.Checked = true;
                }
                else {
                    chksendreply.Checked = false;
                }

                if (displaycaptcha == "1")
                {
                    captcha.Checked = true;
                }
                else {
                    captcha.Checked = false;
                }

                if (usedDNNsmtp == "1")
                {
                    checkdnnsmtp.Checked = true;
                }
                else {
                    checkdnnsmtp.Checked = false;

                }

                if (smtpUseSSL == "1")
                {
                    checkuseSSL.Checked = true;
                }
                else {
                    checkuseSSL.Checked = false;
                }
            }
        }

        protected void linkupdate_Click(Object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                // Rebuilds the path and reloads the file, so the document is updated in place and
                // saved with the same root and layout.
                int portalid = base.PortalId;
                int moduleid = base.ModuleId;
                string applicationpath = Request.PhysicalApplicationPath;
                string dir = "Portals\\" + portalid.ToString();
                string path = applicationpath.ToString() + dir.ToString() + "\\contactformdata-" + portalid.ToString() + "-" + moduleid.ToString() + "-.xml";

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(path);
                // The file has a single contactsettings element under contactformdb; its children
                // are addressed by position, not by name.
                XmlNodeList categories = xmldoc.SelectNodes("/contactformdb/contactsettings");
                // Positions follow the order in which View writes them: 0 tomail, 1 frommail, 2
                // bccmail, 3 subject, 4 Replysubject, 5 reply, 6 UseDNNsmpt, 7 SMTPServer, 8
                // SMTPUsername, 9 SMTPPassword, 10 SMTPPort, 11 SMTPSSL, 12 showcaptcha, 13
                // replytext. XmlDocument drops the indentation whitespace by default, so no text
                // nodes sit between them. Adding or reordering elements in View shifts these
                // indices.
                categories[0].ChildNodes[0].InnerText = txtToMail.Text.ToString();
                categories[0].ChildNodes[1].InnerText = txtFromMail.Text.ToString();
                categories[0].ChildNodes[2].InnerText = txtBCCMail.Text.ToString();
                categories[0].ChildNodes[3].InnerText = txtSubject.Text.ToString();
                categories[0].ChildNodes[4].InnerText = txtreplysubject.Text.ToString();
                categories[0].ChildNodes[7].InnerText = txtsmtpserver.Text.ToString();
                categories[0].ChildNodes[8].InnerText = txtsmtpusername.Text.ToString();
                categories[0].ChildNodes[9].InnerText = txtsmtppassword.Text.ToString();
                categories[0].ChildNodes[10].InnerText = txtsmtpport.Text.ToString();

                // Check boxes are written as "1" or "0", the two values that View compares
                // against.
                if (checkuseSSL.Checked)
                {
                    categories[0].ChildNodes[11].InnerText = "1";
                }
                else
                {
                    categories[0].ChildNodes[11].InnerText = "0";

                }

                if (checkdnnsmtp.Checked)
                {
                    categories[0].ChildNodes[6].InnerText = "1";
                }
                else
                {
                    categories[0].ChildNodes[6].InnerText = "0";
                }

                if (chksendreply.Checked)
                {
                    categories[0].ChildNodes[5].InnerText = "1";
                }
                else {
                    categories[0].ChildNodes[5].InnerText = "0";
                
                }

                if (captcha.Checked)
                {
                    categories[0].ChildNodes[12].InnerText = "1";
                }
                else {
                    categories[0].ChildNodes[12].InnerText = "0";
                
                }

                // The rich text editor's content is stored as its Text; SendReplyMail in View
                // turns its &lt;, &gt;, &amp; and &quot; entities back into characters.
                categories[0].ChildNodes[13].InnerText = txtreplymail.Text.ToString();

                // Overwrites the file; View reads the new values on its next request, since it
                // loads the file on every Page_Load.
                xmldoc.Save(path);
                
            }
        }
	}
}
