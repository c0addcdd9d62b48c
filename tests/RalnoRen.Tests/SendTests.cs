/*
 * Drives the contact form end to end. Each test rewrites the module's settings through the shared
 * SiteFixture, then loads the page in a Browser so the session and hidden fields exist. It posts
 * the form back and checks the result page, the Maildir or the event log. The constructor empties
 * the fixture's Maildir, and xUnit builds a new instance for every test, so each test sees only
 * the mail it caused. The tests share one site in the "site" collection, so they run one at a time
 * and each must set every setting it relies on.
 */
namespace DotNetNuke.Modules.RalnoRen.Tests {
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Xunit;

    /// <summary>Sending the form, through the served site and real SMTP servers.</summary>
    [Collection("site")]
    public class SendTests {
        /// <summary>
        /// These are the texts the page shows after a send; the tests tell success from failure by
        /// looking for them in the returned HTML.
        /// </summary>
        private const string Sent = "Message Sent Successful";
        private const string NotSent = "Message could not be sent<br /> the site admin has been notified";
        private readonly SiteFixture _site;

        public SendTests(SiteFixture site)
        {
            _site = site;
            // Drops mail left over from earlier tests, so counts such as Assert.Single only see
            // this test's mail.
            TakeMail(_site.MailDir);
        }

        private string Send(Browser browser, string captchaAnswer = "")
        {
            // Fields are posted by their ASP.NET names. The message holds markup so the tests can
            // check that it arrives encoded. An empty captcha answer is the default, for tests
            // that switch the captcha off.
            return browser.PostBack(_site.Url, "module$txtname", "Jo", "module$txtsurname", "Doe", "module$txtcontactno", "555 01",
                "module$txtemail", "jo@example.org", "module$txtmessage", "Hi <b>there</b>",
                "module$contactcaptcha", captchaAnswer, "module$btnsubmit", "Send");
        }

        /// <summary>The mails that arrived in a Maildir, which is emptied.</summary>
        private static string[] TakeMail(string mailDir)
        {
            // Mail lands in the Maildir's new subfolder. Before any mail arrives that folder may
            // not exist, which gives an empty array rather than an error.
            string[] files = Directory.Exists(mailDir + "/new") ? Directory.GetFiles(mailDir + "/new") : new string[0];
            string[] mails = files.Select(File.ReadAllText).ToArray();
            files.ToList().ForEach(File.Delete);
            return mails;
        }

        [Fact]
        public void CaptchaOnlyPassesTheCodeShown()
        {
            // Uses the captcha, no auto-reply and the host's server, so a successful send leaves
            // exactly one mail in the fixture's Maildir.
            _site.Configure("showcaptcha", "1", "reply", "0", "UseDNNsmpt", "1");
            Browser browser = new Browser();
            // The first Get renders the captcha, which stores its code in the session. The
            // browser's cookie carries that session to the posts that follow.
            browser.Get(_site.Url);

            // A wrong answer must stop the send, so no mail may arrive.
            Assert.Contains("Captcha Field Invalid", Send(browser, "WRONG"));
            Assert.Empty(TakeMail(_site.MailDir));

            // The code is read from the page returned by the failed post, not the first page,
            // because every render stores a fresh code in the session.
            string code = Regex.Match(browser.Page, "_code\">([^<]*)<").Groups[1].Value;
            Assert.Contains(Sent, Send(browser, code));
            // Exactly one mail, because the auto-reply is off.
            Assert.Single(TakeMail(_site.MailDir));
        }

        [Fact]
        public void MessageAndAutoReplyGoThroughTheHostsServer()
        {
            // The module's own port and SSL are not the host's.
            _site.Configure("showcaptcha", "0", "reply", "1", "UseDNNsmpt", "1", "SMTPServer", "unused.example.com", "SMTPPort", SiteFixture.FreePort().ToString(), "SMTPSSL", "1",
                "tomail", "owner@example.com", "bccmail", "copy@example.com", "frommail", "site@example.com",
                "subject", "Contact", "Replysubject", "Thanks", "replytext", "&lt;p&gt;We will answer &amp; soon&lt;/p&gt;");
            Browser browser = new Browser();
            browser.Get(_site.Url);
            // Any use of the module's own settings would fail: the server name is unused and
            // nothing listens on the free port. Mail arriving in the fixture's Maildir therefore
            // shows that the host's server sent it.
            Assert.Contains(Sent, Send(browser));

            string[] mails = TakeMail(_site.MailDir);
            // The message and the auto-reply are told apart by their To header. The BCC address is
            // looked for among the envelope recipients in X-RcptTo.
            string message = Assert.Single(mails, m => m.Contains("\nTo: owner@example.com"));
            Assert.Contains("From: site@example.com", message);
            Assert.Contains("Reply-To: jo@example.org", message);
            Assert.Contains("X-RcptTo: owner@example.com, copy@example.com", message);
            Assert.Contains("Subject: Contact", message);
            // The trailing "<" checks that each value is followed directly by markup in the HTML
            // body.
            Assert.Contains("Name: Jo<", message);
            Assert.Contains("Surname: Doe<", message);
            Assert.Contains("Contact No.: 555 01<", message);
            // The visitor's "<b>" must arrive encoded, not as live markup.
            Assert.Contains("Hi &lt;b&gt;there&lt;/b&gt;", message);
            string reply = Assert.Single(mails, m => m.Contains("\nTo: jo@example.org"));
            Assert.Contains("From: site@example.com", reply);
            Assert.Contains("Subject: Thanks", reply);
            // The stored reply text is HTML-encoded ("&lt;p&gt;"), so it reaches the mail as the
            // literal <p>…</p>, decoded once.
            Assert.Contains("<p>We will answer & soon</p>", reply);
        }

        [Fact]
        public void OwnServerAndPortAreUsedWhenTheHostsAreOff()
        {
            // A second server with its own Maildir listens on another loopback address, so mail
            // sent there cannot be confused with the host's.
            string mailDir = Path.Combine(_site.Work, "own-mail");
            int port = SiteFixture.FreePort();
            // The Mailbox handler writes each received mail into mailDir, which TakeMail then
            // reads.
            Process own = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.2:" + port + " -c aiosmtpd.handlers.Mailbox " + mailDir) { UseShellExecute = false });
            try
            {
                // Polls every 100 ms and gives up after 100 tries, about ten seconds.
                for (int i = 0; !CanConnect("127.0.0.2", port); i++)
                {
                    Assert.True(i < 100, "the SMTP server did not start");
                    Thread.Sleep(100);
                }
                _site.Configure("showcaptcha", "0", "reply", "1", "UseDNNsmpt", "0", "SMTPServer", "127.0.0.2", "SMTPPort", port.ToString());
                Browser browser = new Browser();
                browser.Get(_site.Url);
                Assert.Contains(Sent, Send(browser));

                // Two mails, the message and the auto-reply (reply is 1), and none at the host's
                // server.
                Assert.Equal(2, TakeMail(mailDir).Length);
                Assert.Empty(TakeMail(_site.MailDir));
            }
            finally
            {
                // Stops the server even when an assertion fails, so it does not outlive the test.
                own.Kill();
            }
        }

        [Fact]
        public void FailedSendIsLoggedAndReported()
        {
            // Nothing listens on the fresh free port, so the connection is refused and sending
            // throws, which is the failure this test needs.
            _site.Configure("showcaptcha", "0", "reply", "0", "UseDNNsmpt", "0", "SMTPServer", "127.0.0.1", "SMTPPort", SiteFixture.FreePort().ToString());
            Browser browser = new Browser();
            browser.Get(_site.Url);
            Assert.Contains(NotSent, Send(browser));

            // The stub event log appends to this file across the fixture's lifetime, so the checks
            // use Contains, not equality.
            string log = File.ReadAllText(Path.Combine(_site.Site, "App_Data/EventLog.txt"));
            Assert.Contains("GENERAL_EXCEPTION portal 0", log);
            Assert.Contains("Contact Form Error: System.Net.Mail.SmtpException", log);
        }

        /// <summary>
        /// Returns true once something accepts a TCP connection. A refused connection surfaces as
        /// SocketException, meaning the server is not listening yet.
        /// </summary>
        private static bool CanConnect(string host, int port)
        {
            try
            {
                using (new TcpClient(host, port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
