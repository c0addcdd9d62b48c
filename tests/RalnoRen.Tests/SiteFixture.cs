/*
 * Serves a throwaway copy of the example site for a test collection. The constructor copies the
 * site into a fresh temp folder, patches web.config with the SMTP port and the signed-in user id,
 * starts the start script on free ports and waits until requests reach ASP.NET. Configure rebuilds
 * the module's settings file from the View page's defaults, then overrides chosen elements.
 * Browser plays one visitor whose cookie keeps the session from a Get to the PostBack that follows
 * it. Dispose stops the server and deletes the folder.
 */
namespace DotNetNuke.Modules.RalnoRen.Tests {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;
    using Xunit;

    /// <summary>
    ///     A copy of the example site served by ./start (nginx, fastcgi-mono-server4 and an SMTP
    ///     server keeping its mail in a Maildir) on free ports.
    /// </summary>
    public class SiteFixture : IDisposable {
        /// <summary>
        /// Work is the temp root that Dispose deletes; Site is the served copy; MailDir receives
        /// the host SMTP server's mail; SettingsFile is the module's settings XML inside the copy.
        /// </summary>
        public readonly string Work, Site, MailDir, Url, SettingsFile;
        /// <summary>
        /// The port is chosen once per fixture, written into web.config and passed to the start
        /// script, so the site and the server agree on it.
        /// </summary>
        public readonly int SmtpPort = FreePort();
        private readonly Process _server;

        public SiteFixture() : this("-1")
        {
        }

        /// <summary>A site where the user with this id (-1: nobody) is signed in.</summary>
        protected SiteFixture(string userId)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds the start script. TrimEnd
            // matters because Directory.GetParent("a/b/") returns "a/b" itself. If no ancestor
            // holds it, GetParent eventually yields null and the loop throws.
            while (!File.Exists(Path.Combine(root, "start")))
            {
                root = Directory.GetParent(root.TrimEnd('/')).FullName;
            }
            // A GUID folder keeps fixtures apart when xUnit runs the two collections at the same
            // time.
            Work = Path.Combine(Path.GetTempPath(), "ralnoren-" + Guid.NewGuid().ToString("N"));
            Site = Path.Combine(Work, "site");
            MailDir = Path.Combine(Work, "mail");
            SettingsFile = Path.Combine(Site, "Portals/0/contactformdata-0-370-.xml");
            Directory.CreateDirectory(Work);
            Run("cp", "-r", Path.Combine(root, "stubs/site"), Site);
            // Removing Portals and App_Data means no settings file or event log from the source
            // tree carries into the run.
            Run("rm", "-rf", Path.Combine(Site, "Portals"), Path.Combine(Site, "App_Data"));
            Directory.CreateDirectory(Path.Combine(Site, "Portals/0"));
            string webConfig = Path.Combine(Site, "web.config");
            // Plain text replacement, so it only takes effect if web.config contains exactly
            // port="25" and the UserId entry with value "-1".
            File.WriteAllText(webConfig, File.ReadAllText(webConfig).Replace("port=\"25\"", "port=\"" + SmtpPort + "\"")
                .Replace("key=\"UserId\" value=\"-1\"", "key=\"UserId\" value=\"" + userId + "\""));

            int httpPort = FreePort();
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "start")) { UseShellExecute = false };
            start.EnvironmentVariables["SITE"] = Site;
            start.EnvironmentVariables["MAILDIR"] = MailDir;
            start.EnvironmentVariables["SMTP_PORT"] = SmtpPort.ToString();
            start.EnvironmentVariables["HTTP_PORT"] = httpPort.ToString();
            // The FastCGI port is only needed by the start script, so it is not kept.
            start.EnvironmentVariables["FCGI_PORT"] = FreePort().ToString();
            _server = Process.Start(start);
            Url = "http://127.0.0.1:" + httpPort + "/Default.aspx";

            // Ready when a request gets past nginx to the ASP.NET runtime.
            using (HttpClient client = new HttpClient())
            {
                // Retries every 500 ms for up to 120 s. Exceptions such as a refused connection
                // are swallowed only before the deadline; after it the filter lets them propagate.
                for (DateTime end = DateTime.Now.AddSeconds(120); ; Thread.Sleep(500))
                {
                    try
                    {
                        // Any status except 502 counts as ready, even 404 for ready.txt, because
                        // it proves nginx reached the ASP.NET backend.
                        if (client.GetAsync(Url.Replace("Default.aspx", "ready.txt")).Result.StatusCode != HttpStatusCode.BadGateway)
                        {
                            break;
                        }
                    }
                    catch (AggregateException) when (DateTime.Now < end)
                    {
                    }
                    // This fails the fixture when 502s keep coming past the deadline.
                    Assert.True(DateTime.Now < end, "the site did not start");
                }
            }
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick an unused port. It is read back from the endpoint and
            // released right away for the caller to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process Run(string file, params string[] args)
        {
            Process process = Process.Start(new ProcessStartInfo(file, string.Join(" ", args.Select(a => "'" + a + "'"))) { UseShellExecute = false });
            process.WaitForExit();
            return process;
        }

        /// <summary>Sets elements of a new settings file, with the defaults that the View page writes.</summary>
        public void Configure(params string[] namesAndValues)
        {
            // Deleting the file and loading the page makes the View page write a fresh file with
            // defaults, so earlier tests' values never carry over. Names and values alternate, and
            // each name must be an element in that file.
            File.Delete(SettingsFile);
            new Browser().Get(Url);
            XmlDocument settings = new XmlDocument();
            settings.Load(SettingsFile);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                settings.GetElementsByTagName(namesAndValues[i])[0].InnerText = namesAndValues[i + 1];
            }
            settings.Save(SettingsFile);
        }

        public void Dispose()
        {
            // Kills the start script's process by id, waits up to 20 s for it to exit, then
            // removes the whole work folder.
            Run("kill", _server.Id.ToString());
            _server.WaitForExit(20000);
            Run("rm", "-rf", Work);
        }
    }

    /// <summary>One visitor: keeps the session cookie and the last page, and posts its form back.</summary>
    public class Browser {
        /// <summary>
        /// The cookie container keeps the ASP.NET session cookie, which the captcha code and the
        /// server-side session depend on.
        /// </summary>
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public string Page { get; private set; }

        public string Get(string url)
        {
            // The page is remembered because PostBack takes its hidden fields from it.
            return Page = _client.GetStringAsync(url).Result;
        }

        public string PostBack(string url, params string[] namesAndValues)
        {
            // Copies every hidden input of the last page, such as ASP.NET's view state, decoding
            // the HTML-encoded values. The regex needs the attributes in the order type, name, id,
            // value. The given pairs then add fields or replace copied ones.
            Dictionary<string, string> form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                form[namesAndValues[i]] = namesAndValues[i + 1];
            }
            HttpResponseMessage response = _client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            // Any status other than 200 fails the test at once.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Page = response.Content.ReadAsStringAsync().Result;
        }
    }

    /// <summary>
    /// xUnit gives every class in this collection the same SiteFixture and runs them one at a time,
    /// which matters because Configure rewrites the one settings file.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> {
    }

    public class SignedInSiteFixture : SiteFixture {
        /// <summary>
        /// With "7" in place of -1, web.config's UserId names a signed-in user, so the stub's
        /// UserInfo returns that config's names.
        /// </summary>
        public SignedInSiteFixture() : base("7")
        {
        }
    }

    /// <summary>
    /// A separate collection gets its own site, so signed-in tests never share sessions or settings
    /// with the anonymous ones.
    /// </summary>
    [CollectionDefinition("signed-in")]
    public class SignedInCollection : ICollectionFixture<SignedInSiteFixture> {
    }
}
