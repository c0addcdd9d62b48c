/*
 * Shows the contact form for one module instance and mails what a visitor submits. Page_Load makes
 * sure the module's XML settings file under the portal folder exists, writing defaults on first
 * use. It then loads the file on every request, keeps the SMTP choices in fields and shows or
 * hides the captcha panel. btnsubmit_Click rereads the addresses and texts from the same file and
 * checks the captcha if it is enabled. It then calls SendEmail to send the visitor's message and,
 * when enabled, SendReplyMail to send the auto-reply. ASP.NET runs Load before a button's Click
 * handler, so both senders find the SMTP fields already filled for the current request.
 */
namespace DotNetNuke.Modules.RalnoRen {
	using System;
	using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.Mail;
    using System.Text;
    using System.Xml;
    using DotNetNuke.Entities.Users;
    using DotNetNuke.Entities.Portals;
    using DotNetNuke.Entities.Modules;
    using DotNetNuke.Entities.Modules.Actions;
    using DotNetNuke.Services.Exceptions;
    using DotNetNuke.Services.Localization;
    using Telerik.Web.UI;

    /// <summary>
    ///     View class displays the content in View mode
    /// </summary>
    public class View : RalnoRenModuleBase, IActionable {
        /// <summary>
        /// Filled by Page_Load from the XML file on every request, postbacks included, and read
        /// only by SendEmail and SendReplyMail; they last for one request, since a new control
        /// instance serves each request.
        /// </summary>
        string useDNNsmtp;
        string SmtpServer;
        string SmtpUsername;
        string SmtpPassword;
        string SmtpPort;
        string useSSL;

        protected System.Web.UI.WebControls.TextBox txtname;
        protected System.Web.UI.WebControls.TextBox txtsurname;
        protected System.Web.UI.WebControls.TextBox txtcontactno;
        protected System.Web.UI.WebControls.TextBox txtemail;
        protected System.Web.UI.WebControls.TextBox txtmessage;
        /// <summary>
        /// Panel around the captcha; Page_Load hides it when showcaptcha is "0".
        /// </summary>
        protected System.Web.UI.WebControls.Panel showcaptcha;
        protected Telerik.Web.UI.RadCaptcha contactcaptcha;
        protected System.Web.UI.WebControls.Button btnsubmit;
        protected System.Web.UI.WebControls.Label lblmsg;

        #region Event Handlers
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
            try
            {

                int portalid = base.PortalId;
                int moduleid = base.ModuleId;
                string applicationpath = Request.PhysicalApplicationPath;
                string dir = "Portals\\" + portalid.ToString();
                // Same path that Edit builds: for portal 0, module 385 and application root
                // C:\site\, it is C:\site\Portals\0\contactformdata-0-385-.xml, so each module
                // instance on each portal has its own file.
                string path = applicationpath.ToString() + dir.ToString() + "\\contactformdata-" + portalid.ToString() + "-" + moduleid.ToString() + "-.xml";

                // Only the first display of a module instance writes the file, using the portal's
                // email address and placeholder texts as defaults.
                if (!System.IO.File.Exists(path))
                {
                    XmlTextWriter postWriter = new XmlTextWriter(path.ToString(), System.Text.Encoding.UTF8);

                    postWriter.WriteStartDocument();
                    postWriter.Formatting = System.Xml.Formatting.Indented;
                    // The element order below is a layout that Edit.linkupdate_Click relies on,
                    // since it writes by ChildNodes index; new elements belong at the end of
                    // contactsettings, and Edit's indices must change with any reordering.
                    postWriter.WriteStartElement("contactformdb");
                    postWriter.WriteStartElement("contactsettings", "");
                    postWriter.WriteElementString("tomail", base.PortalSettings.Email.ToString());
                    postWriter.WriteElementString("frommail", base.PortalSettings.Email.ToString());
                    postWriter.WriteElementString("bccmail", base.PortalSettings.Email.ToString());
                    postWriter.WriteElementString("subject", "Add your Subject");
                    postWriter.WriteElementString("Replysubject", "Add your auto reply Subject");
                    // Defaults: auto-reply on, host SMTP settings used, module server on port 25
                    // without SSL, and captcha shown.
                    postWriter.WriteElementString("reply", "1");
                    postWriter.WriteElementString("UseDNNsmpt", "1");
                    postWriter.WriteElementString("SMTPServer", "smtp.yourserver.com");
                    postWriter.WriteElementString("SMTPUsername", "smtpUsername");
                    postWriter.WriteElementString("SMTPPassword", "smtpPassword");
                    postWriter.WriteElementString("SMTPPort", "25");
                    postWriter.WriteElementString("SMTPSSL", "0");
                    postWriter.WriteElementString("showcaptcha", "1");
                    postWriter.WriteElementString("replytext", "Thank you for contacting me");

                    postWriter.WriteEndElement();
                    postWriter.Close();
                }

                XmlDocument xmldoc = new XmlDocument();
                // Loaded on every request, postbacks too, so changes saved by Edit take effect on
                // the next request.
                xmldoc.Load(path.ToString());

                string displaycaptcha = xmldoc.GetElementsByTagName("showcaptcha")[0].InnerText;
                useDNNsmtp = xmldoc.GetElementsByTagName("UseDNNsmpt")[0].InnerText;
                SmtpServer = xmldoc.GetElementsByTagName("SMTPServer")[0].InnerText;
                SmtpUsername = xmldoc.GetElementsByTagName("SMTPUsername")[0].InnerText;
                SmtpPassword = xmldoc.GetElementsByTagName("SMTPPassword")[0].InnerText;
                SmtpPort = xmldoc.GetElementsByTagName("SMTPPort")[0].InnerText;
                useSSL = xmldoc.GetElementsByTagName("SMTPSSL")[0].InnerText;

                // Only "0" hides the captcha; any other value shows it.
                if (displaycaptcha == "0")
                {
                    showcaptcha.Visible = false;
                }
                else {
                    showcaptcha.Visible = true;
                }

                // UserId is -1 for an anonymous visitor; a signed-in user's names and email
                // prefill the form on the first request only, so on a postback the typed values
                // are kept.
                if (base.UserId != -1 && !Page.IsPostBack)
                {
                    txtname.Text = base.UserInfo.FirstName;
                    txtsurname.Text = base.UserInfo.LastName;
                    txtemail.Text = base.UserInfo.Email;
                }

                if ((Page.IsPostBack == false))
                {
                }
            }
            catch (Exception exc)
            {
                // Any failure above, such as a file that cannot be written or read, is reported by
                // DNN inside the module.
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #region Optional Interfaces

        /// <summary>
        /// Adds one Edit action, labelled from the EditModule resource key, that links to
        /// EditUrl(), the module's Edit control, and is offered only to users with edit access.
        /// </summary>
        public ModuleActionCollection ModuleActions {
            get {
                ModuleActionCollection Actions = new ModuleActionCollection();
                Actions.Add(GetNextActionID(), Localization.GetString("EditModule", this.LocalResourceFile), "", "", "", EditUrl(), false, DotNetNuke.Security.SecurityAccessLevel.Edit, true, false);
                return Actions;
            }
        }
        #endregion

        /// <summary>
        /// Runs after Page_Load, so the SMTP fields are already set; the addresses, subjects and
        /// texts are read again here from the file.
        /// </summary>
        protected void btnsubmit_Click(Object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                int portalid = base.PortalId;
                int moduleid = base.ModuleId;
                string applicationpath = Request.PhysicalApplicationPath;
                string dir = "Portals\\" + portalid.ToString();
                string path = applicationpath.ToString() + dir.ToString() + "\\contactformdata-" + portalid.ToString() + "-" + moduleid.ToString() + "-.xml";

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(path.ToString());

                // Mail goes to tomail from frommail; the auto-reply is later sent from frommail to
                // the address the visitor typed.
                string tomail = xmldoc.GetElementsByTagName("tomail")[0].InnerText;
                string frommail = xmldoc.GetElementsByTagName("frommail")[0].InnerText;
                string bccmail = xmldoc.GetElementsByTagName("bccmail")[0].InnerText;
                string subject = xmldoc.GetElementsByTagName("subject")[0].InnerText;
                string replysubject = xmldoc.GetElementsByTagName("Replysubject")[0].InnerText;
                string replytext = xmldoc.GetElementsByTagName("replytext")[0].InnerText;
                string sendreply = xmldoc.GetElementsByTagName("reply")[0].InnerText;
                string displaycaptcha = xmldoc.GetElementsByTagName("showcaptcha")[0].InnerText;


                // With "1", nothing is sent unless the RadCaptcha accepts the entry; otherwise
                // lblmsg reports the invalid captcha.
                if (displaycaptcha == "1")
                {
                    if (contactcaptcha.IsValid == true)
                    {
                        // An empty BCC becomes the "N/A" marker, which SendEmail treats like an
                        // empty address and skips.
                        if (String.IsNullOrEmpty(bccmail))
                        {
                            bccmail = "N/A";
                        }

                        if (SendEmail(tomail.ToString(), frommail.ToString(), bccmail.ToString(), subject.ToString()) == true)
                        {
                            lblmsg.Text = "Message Sent Successful ";
                            // The reply is attempted only after the main message succeeded, and
                            // its result overwrites lblmsg, so a failed reply shows the failure
                            // text even though the visitor's message was sent.
                            if (sendreply == "1")
                            {
                                if (SendReplyMail(frommail, replytext, replysubject) == true)
                                {
                                    lblmsg.Text = "Message Sent Successful ";
                                }
                                else
                                {
                                    lblmsg.Text = "Message could not be sent<br /> the site admin has been notified";
                                }
                            }
                        }
                        else
                        {
                            lblmsg.Text = "Message could not be sent<br /> the site admin has been notified";

                        }
                    }
                    else
                    {
                        lblmsg.Text = "Captcha Field Invalid";


                    }
                }
                // Without the captcha the BCC is passed as read; SendEmail skips an empty one on
                // its own.
                if (displaycaptcha == "0")
                {


                    if (this.SendEmail(tomail.ToString(), frommail.ToString(), bccmail.ToString(), subject.ToString()) == true)
                    {
                        lblmsg.Text = "Message Sent Successful ";
                        if (sendreply == "1")
                        {
                            if (SendReplyMail(frommail, replytext, replysubject) == true)
                            {
                                lblmsg.Text = "Message Sent Successful ";
                            }
                            else
                            {
                                lblmsg.Text = "Message could not be sent<br /> the site admin has been notified";
                            }
                        }
                    }
                    else
                    {
                        lblmsg.Text = "Message could not be sent<br /> the site admin has been notified";

                    }
                }
            }
        }

        /// <summary>
        /// Returns true once the SMTP client accepts the message, and false on any exception, which
        /// is written to the DNN event log instead of being thrown. The body is an HTML table of
        /// the form fields, each passed through Server.HtmlEncode, so markup typed by the visitor
        /// shows as text.
        /// </summary>
        public bool SendEmail(String _toAddress, String _fromAddress, String bccAddress, String subject)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<table width=\"600px\" cellpadding=\"3\" cellspacing=\"3\">");
                sb.Append("<tr><td valign=\"top\" style=\"font-size:11pt;font-family:Arial;\">" + "Name: " + Server.HtmlEncode(txtname.Text.ToString()) + "</td></tr>");
                sb.Append("<tr><td valign=\"top\" style=\"font-size:11pt;font-family:Arial;\">" + "Surname: " + Server.HtmlEncode(txtsurname.Text.ToString()) + "</td></tr>");
                sb.Append("<tr><td valign=\"top\" style=\"font-size:11pt;font-family:Arial;\">" + "Contact No.: " + Server.HtmlEncode(txtcontactno.Text.ToString()) + "</td></tr>");
                sb.Append("<tr><td valign=\"top\" style=\"font-size:11pt;font-family:Arial;\">" + "Email: " + Server.HtmlEncode(txtemail.Text.ToString()) + "</td></tr>");
                sb.Append("<tr><td valign=\"top\" style=\"font-size:11pt;font-family:Arial;\">" + "Message: " + "<br /> <br /> " + Server.HtmlEncode(txtmessage.Text.ToString()) + "</td></tr>");
                sb.Append("</table>");
                sb.Append("<br />");
                sb.Append("You may reply to this email by clicking on the reply button on your email application");

                string pserver = null;
                string puser = null;
                string ppass = null;

                // "1" takes the server, user name and password from the host settings; any other
                // value uses the module's own values read by Page_Load.
                if (useDNNsmtp == "1")
                {
                    puser = DotNetNuke.Entities.Host.Host.SMTPUsername.ToString();
                    pserver = DotNetNuke.Entities.Host.Host.SMTPServer.ToString();
                    ppass = DotNetNuke.Entities.Host.Host.SMTPPassword.ToString();
                }
                else {
                    puser = SmtpUsername;
                    pserver = SmtpServer;
                    ppass = SmtpPassword;
                
                }

                System.Net.Mail.MailMessage MailMessage = new System.Net.Mail.MailMessage();
                // MailAddress throws FormatException on a malformed address, so a bad tomail or
                // frommail ends in the catch and returns false.
                System.Net.Mail.MailAddress _to = new System.Net.Mail.MailAddress(_toAddress.ToString());
                System.Net.Mail.MailAddress _from = new System.Net.Mail.MailAddress(_fromAddress.ToString());

                
                
                // Skips BCC when it is empty or is the "N/A" marker set by btnsubmit_Click.
                if (bccAddress.ToString() != "N/A" && !string.IsNullOrEmpty(bccAddress))
                {
                    System.Net.Mail.MailAddress bcc = new System.Net.Mail.MailAddress(bccAddress.ToString());
                    if (!string.IsNullOrEmpty(bccAddress.ToString()))
                    {
                        MailMessage.Bcc.Add(bcc);
                    }
                }

             

                MailMessage.IsBodyHtml = true;
                MailMessage.Subject = subject.ToString();
                MailMessage.To.Add(_to);
                MailMessage.From = _from;
                MailMessage.Body = sb.ToString();
                // Replies from the recipient's mail program go to the visitor; an empty or
                // malformed email box throws here, and the method returns false.
                MailMessage.ReplyTo = new System.Net.Mail.MailAddress(txtemail.Text.ToString());

                System.Net.Mail.SmtpClient _Client = new System.Net.Mail.SmtpClient(pserver);
                // The host's server takes its port and SSL from the site's mail settings.
                if (useDNNsmtp != "1")
                {
                    // Convert.ToInt32 throws FormatException on a port such as "25a", which also
                    // returns false; "587" sets port 587.
                    _Client.Port = Convert.ToInt32(SmtpPort);

                    if(useSSL == "1"){
                        _Client.EnableSsl = true;
                    }
                }

                // Credentials are set in both modes, from the host values or from the module's
                // own.
                _Client.Credentials = new System.Net.NetworkCredential(puser, ppass);
                _Client.Send(MailMessage);
                MailMessage.Dispose();
                
                return true;
            }
            catch (Exception ex)
            {
                // Records the full exception text under the "Contact Form Error" property, with
                // the portal's ID and alias, logged as a general exception.
                DotNetNuke.Services.Log.EventLog.LogInfo objeventlog = new DotNetNuke.Services.Log.EventLog.LogInfo();
                DotNetNuke.Services.Log.EventLog.ExceptionLogController objExceptionLog = new DotNetNuke.Services.Log.EventLog.ExceptionLogController();
                objeventlog.AddProperty("Contact Form Error", ex.ToString());
                objeventlog.LogPortalID = base.PortalId;
                objeventlog.LogPortalName = base.PortalAlias.ToString();
                objeventlog.LogTypeKey = DotNetNuke.Services.Log.EventLog.ExceptionLogController.ExceptionLogType.GENERAL_EXCEPTION.ToString();
                objExceptionLog.AddLog(objeventlog);

                return false;

            }

        }


        /// <summary>
        /// Sends the auto-reply from _ReplyFrom to the address the visitor typed, with the stored
        /// reply text as an HTML body; like SendEmail, it returns true on success and false after
        /// logging any exception.
        /// </summary>
        public bool SendReplyMail(String _ReplyFrom, String _ReplyText, String _replysubject)
        {
            try
            {
                string puser = null;
                string ppass = null;
                string pserver = null;

                // The test is inverted from SendEmail's: "0" selects the module's values and
                // anything else selects the host's, so both methods agree for the "0" and "1" that
                // Edit writes.
                if (useDNNsmtp == "0")
                {
                    puser = SmtpUsername;
                    ppass = SmtpPassword;
                    pserver = SmtpServer;
                }
                else
                {
                    puser = DotNetNuke.Entities.Host.Host.SMTPUsername.ToString();
                    ppass = DotNetNuke.Entities.Host.Host.SMTPPassword.ToString();
                    pserver = DotNetNuke.Entities.Host.Host.SMTPServer.ToString();
                
                }

                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
                System.Net.Mail.MailAddress _toReply = new System.Net.Mail.MailAddress(txtemail.Text.ToString());

                System.Net.Mail.SmtpClient _Client = new System.Net.Mail.SmtpClient(pserver);
                if (useDNNsmtp == "0")
                {
                    _Client.Port = Convert.ToInt32(SmtpPort);
                    // Unlike in SendEmail, EnableSsl is set either way, and is true only for "1".
                    _Client.EnableSsl = useSSL == "1";
                }

                msg.To.Add(_toReply);
                msg.From = new System.Net.Mail.MailAddress(_ReplyFrom);
                msg.Subject = _replysubject.ToString();
                msg.IsBodyHtml = true;
                // Turns entity-encoded markup in the stored text back into characters:
                // "&lt;p&gt;Hi&lt;/p&gt;" becomes "<p>Hi</p>". Replacements run in array order, so
                // "&amp;lt;" becomes "&lt;" and not "<".
                string[] enc = { "&lt;", "&gt;", "&amp;", "&quot;" };
                string[] chr = { "<", ">", "&", "\"" };

                for (int i = 0; i < enc.Length; i++)
                {
                    _ReplyText = _ReplyText.Replace(enc[i], chr[i]);
                }

                StringBuilder htmlBuilder = new StringBuilder();

                // Wraps the reply text in a minimal html and body document.
                htmlBuilder.Append("<html>");
                htmlBuilder.Append("<head>");
                htmlBuilder.Append("</head>");
                htmlBuilder.Append("<body>");
                htmlBuilder.Append(_ReplyText);
                htmlBuilder.Append("</body>");
                htmlBuilder.Append("</html>");
                msg.Body = htmlBuilder.ToString();

                _Client.Credentials = new System.Net.NetworkCredential(puser, ppass);
                _Client.Send(msg);
                msg.Dispose();
                return true;
            }
            catch (Exception ex)
            {

                // Same event log entry as SendEmail writes, under the same property name.
                DotNetNuke.Services.Log.EventLog.LogInfo objeventlog = new DotNetNuke.Services.Log.EventLog.LogInfo();
                DotNetNuke.Services.Log.EventLog.ExceptionLogController objExceptionLog = new DotNetNuke.Services.Log.EventLog.ExceptionLogController();
                objeventlog.LogTypeKey = DotNetNuke.Services.Log.EventLog.ExceptionLogController.ExceptionLogType.GENERAL_EXCEPTION.ToString();
                objeventlog.AddProperty("Contact Form Error", ex.ToString());
                objeventlog.LogPortalID = base.PortalId;
                objeventlog.LogPortalName = base.PortalAlias.ToString();
                objExceptionLog.AddLog(objeventlog);

                return false;

            }
        }
    }
}
