/*
 * Checks the module's View, Edit and Settings screens by reading the HTML the example site serves
 * and the settings file it writes. SiteTests run against the shared anonymous site of the "site"
 * collection. SignedInTests use a separate site whose web.config carries a user id, so the two
 * never share a settings file or session.
 */
namespace DotNetNuke.Modules.RalnoRen.Tests {
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Xunit;

    /// <summary>The module's screens, served by the example site.</summary>
    [Collection("site")]
    public class SiteTests {
        private readonly SiteFixture _site;

        public SiteTests(SiteFixture site)
        {
            _site = site;
        }

        // The first request writes the defaults; showcaptcha decides the captcha panel; nobody is signed in.
        [Fact]
        public void ViewCreatesTheSettingsFileAndShowsTheCaptchaAsSet()
        {
            // Deleting the file first forces the Get below to write it from scratch.
            File.Delete(_site.SettingsFile);
            string page = new Browser().Get(_site.Url);

            XmlDocument settings = new XmlDocument();
            settings.Load(_site.SettingsFile);
            foreach (string name in new[] { "tomail", "frommail", "bccmail" })
            {
                // All three addresses get the same default.
                Assert.Equal("admin@example.com", settings.GetElementsByTagName(name)[0].InnerText);
            }
            // This span is the one the captcha control renders as ClientID plus "_code", so the
            // captcha is shown under the defaults.
            Assert.Contains("id=\"module_contactcaptcha_code\"", page);
            // Without a signed-in user the name box renders with no value attribute.
            Assert.Contains("<input type=\"text\" name=\"module$txtname\" id=\"module_txtname\" />", page);

            _site.Configure("showcaptcha", "0");
            // After showcaptcha is set to 0 the page carries no element with that id at all.
            Assert.DoesNotContain("module_showcaptcha", new Browser().Get(_site.Url));

            // The file holds the SMTP password: the site does not serve it.
            using (HttpClient client = new HttpClient())
            {
                // A 403 proves the server refuses the file, not merely that it is missing, which
                // would be a 404.
                Assert.Equal(HttpStatusCode.Forbidden, client.GetAsync(_site.Url.Replace("Default.aspx", "Portals/0/contactformdata-0-370-.xml")).Result.StatusCode);
            }
        }

        // The Edit action, titled from the resource, opens Edit.
        [Fact]
        public void ViewShowsTheEditActionThatOpensEdit()
        {
            Browser browser = new Browser();
            // The link text comes from the resource file, and the href from EditUrl:
            // "/Default.aspx" plus "?ctl=Edit".
            Match action = Regex.Match(browser.Get(_site.Url), "<a href=\"([^\"]*)\">Edit Contact Form</a>");

            Assert.Equal("/Default.aspx?ctl=Edit", action.Groups[1].Value);
            Assert.Contains("module$linkupdate", browser.Get(_site.Url.Replace("/Default.aspx", action.Groups[1].Value)));
        }

        // Edit shows the file's values, and Update writes each field to its own element.
        [Fact]
        public void EditShowsAndUpdatesEverySetting()
        {
            // Starting with reply, showcaptcha and UseDNNsmpt at 1 and SMTPSSL at 0 lets the test
            // see each checkbox flip.
            _site.Configure("SMTPServer", "mail.example.com", "reply", "1", "showcaptcha", "1", "UseDNNsmpt", "1", "SMTPSSL", "0", "replytext", "Thanks a lot");
            Browser browser = new Browser();
            string edit = _site.Url + "?ctl=Edit";
            string page = browser.Get(edit);
            // TextBox renders value before name, which this exact match relies on.
            Assert.Contains("value=\"mail.example.com\" name=\"module$txtsmtpserver\"", page);
            Assert.Contains("Thanks a lot</textarea>", page);

            // __EVENTTARGET names the link button, so ASP.NET raises its click as __doPostBack
            // would. The three checkboxes for reply, captcha and host server are left out because
            // an unchecked box is not posted, so Update must store "0". The SSL box posts "on" and
            // must store "1".
            browser.PostBack(edit, "__EVENTTARGET", "module$linkupdate",
                "module$txtToMail", "to@example.com", "module$txtFromMail", "from@example.com", "module$txtBCCMail", "bcc@example.com",
                "module$txtSubject", "New subject", "module$txtreplysubject", "New reply subject",
                "module$txtsmtpserver", "smtp.example.com", "module$txtsmtpusername", "user", "module$txtsmtppassword", "password",
                "module$txtsmtpport", "587", "module$checkuseSSL", "on", "module$txtreplymail", "New reply text");

            XmlDocument settings = new XmlDocument();
            settings.Load(_site.SettingsFile);
            string[] expected = {
                "tomail", "to@example.com", "frommail", "from@example.com", "bccmail", "bcc@example.com",
                "subject", "New subject", "Replysubject", "New reply subject", "reply", "0", "UseDNNsmpt", "0",
                "SMTPServer", "smtp.example.com", "SMTPUsername", "user", "SMTPPassword", "password", "SMTPPort", "587",
                "SMTPSSL", "1", "showcaptcha", "0", "replytext", "New reply text" };
            // Each pair is an element name followed by the text it must now hold.
            for (int i = 0; i < expected.Length; i += 2)
            {
                Assert.Equal(expected[i + 1], settings.GetElementsByTagName(expected[i])[0].InnerText);
            }
        }

        // The host's settings page opens the control and saves it.
        [Fact]
        public void SettingsOpensAndUpdates()
        {
            Browser browser = new Browser();
            string settings = _site.Url + "?ctl=Settings";
            Assert.Contains("id=\"update\"", browser.Get(settings));
            // The stub exception handler replaces the module with a class="error" div, so its
            // absence means saving threw nothing.
            Assert.DoesNotContain("class=\"error\"", browser.PostBack(settings, "__EVENTTARGET", "update"));
        }
    }

    [Collection("signed-in")]
    public class SignedInTests {
        /// <summary>
        /// The field is typed as the base fixture; the constructor below still requires the
        /// signed-in one, which binds the class to that collection.
        /// </summary>
        private readonly SiteFixture _site;

        public SignedInTests(SignedInSiteFixture site)
        {
            _site = site;
        }

        // A signed-in user's first name, last name and e-mail are filled in, and what the user types over them stays.
        [Fact]
        public void ViewFillsInTheSignedInUser()
        {
            Browser browser = new Browser();
            string page = browser.Get(_site.Url);
            // These values come from the signed-in site's web.config through the stub's UserInfo.
            Assert.Contains("value=\"Ada\" name=\"module$txtname\"", page);
            Assert.Contains("value=\"Lovelace\" name=\"module$txtsurname\"", page);
            Assert.Contains("value=\"ada@example.com\" name=\"module$txtemail\"", page);

            // The captcha is on by default, so the empty answer fails it. The test only checks
            // that the name the visitor typed survives the postback instead of being refilled.
            page = browser.PostBack(_site.Url, "module$txtname", "Bob", "module$contactcaptcha", "", "module$btnsubmit", "Send");
            Assert.Contains("value=\"Bob\" name=\"module$txtname\"", page);
        }
    }
}
