/*
 * Shared xUnit fixture for the "service" collection. It creates a unique temporary Root, sends the
 * app's local data folder into it, launches ForgeService.exe under mono on a free loopback port
 * and signs in once. Start publishes the chosen URL through FORGE_STANDIN_URL. SignIn requests
 * OauthUrl without following redirects and loads the token from the Location fragment into the
 * shared token manager. Dispose kills the first process and deletes Root, along with everything
 * the tests wrote there.
 */
using ForgeManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ForgeManager.Tests
{
    /// <summary>
    /// Starts the service stand-in on a free port with its data and the user's files in a
    /// temporary folder, and signs in through BelretecForgeTokenManager.OauthUrl.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        readonly Process service;

        public ServiceFixture()
        {
            // The GUID suffix gives each fixture its own folder, so separate runs do not share
            // files.
            Root = Path.Combine(Path.GetTempPath(), "forgemanager-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(UserFolder);
            // Mono reads LocalApplicationData from XDG_DATA_HOME: userjobs.json goes there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", UserFolder);
            // A null user leaves FORGE_STANDIN_USER unset for this process.
            service = Start(Path.Combine(Root, "service"), null);
            SignIn();
        }

        /// <summary>
        /// Starts a service stand-in on a free port, for the given user or the login name, and
        /// points FORGE_STANDIN_URL at it.
        /// </summary>
        public static Process Start(string data, string user)
        {
            // Port 0 makes the OS pick a free port; the probe is stopped right away so the service
            // can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Environment.SetEnvironmentVariable("FORGE_STANDIN_URL", url);

            string exe = Path.Combine(Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location), "ForgeService.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["FORGE_STANDIN_DATA"] = data;
            info.EnvironmentVariables["FORGE_STANDIN_DELAY"] = "2";
            if (user != null)
            {
                info.EnvironmentVariables["FORGE_STANDIN_USER"] = user;
            }
            Process service = Process.Start(info);
            // Output is redirected and drained asynchronously with an empty handler, so the child
            // is not held up by a full stdout pipe.
            service.OutputDataReceived += (s, e) => { };
            service.BeginOutputReadLine();
            // The test fails here if the URL gives no HTTP answer within WaitFor's limit.
            Assert.True(WaitFor(() => Answers(url)), "the service stand-in did not start");
            return service;
        }

        public string Root { get; private set; }

        public string UserFolder { get { return Path.Combine(Root, "user"); } }

        public string BucketFolder { get { return Path.Combine(Root, "service", "buckets", "autodesk-360-conversion-dwg-alg"); } }

        /// <summary>
        /// Follows OauthUrl to the redirect, as a browser would, and keeps its token and lifetime.
        /// </summary>
        public Dictionary<string, string> SignIn()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BelretecForgeTokenManager.Instance.OauthUrl);
            request.AllowAutoRedirect = false;
            string location;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                location = response.Headers["Location"];
            }
            // Takes the text after '#' and splits it on '&' and '=', so "...#a=1&b=2" gives a→1
            // and b→2. With no '#', IndexOf returns -1, so parsing starts at 0 on the whole
            // location. A value containing '=' keeps only its first part, and a repeated key makes
            // ToDictionary throw.
            Dictionary<string, string> answer = location.Substring(location.IndexOf('#') + 1).Split('&')
                .Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            BelretecForgeTokenManager.Instance.AccessToken = answer[BelretecForgeTokenManager.FORGE_ACCESS_TOKEN];
            // The lifetime is read as seconds, so "3600" gives a due time one hour after now.
            BelretecForgeTokenManager.Instance.AccessTokenDueTime = DateTime.Now.AddSeconds(int.Parse(answer[BelretecForgeTokenManager.FORGE_TOKEN_EXPIRES]));
            return answer;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times with 300 ms pauses, about 30 seconds. It then checks once
            // more, so a condition that became true during the last sleep still counts.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(300);
            }
            return condition();
        }

        static bool Answers(string url)
        {
            try
            {
                WebRequest.Create(url).GetResponse().Close();
            }
            catch (WebException ex)
            {
                // Any HTTP reply, even an error status, means the server is up; only a failure
                // with no response, such as a refused connection, counts as not answering.
                return ex.Response != null;
            }
            return true;
        }

        public void Dispose()
        {
            // Only the process started by this fixture is killed here; a process a test starts
            // through Start is that test's to stop.
            service.Kill();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Binds the fixture to the name used by [Collection("service")], so its one instance is shared
    /// and the tests in that collection run one after another.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
