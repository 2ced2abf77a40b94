using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using JoinTestServer;
using LanreTra.ProductData;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// AppData: loading the shipped data files, the setting-disabling rule, and the beta-test
    /// sign-up post against the stand-in server. AppData is a singleton that the parsers call
    /// back into while loading, so every test class that constructs one belongs to the "AppData"
    /// collection (no two run at the same time).
    /// </summary>
    [Collection("AppData")]
    public class AppDataTests
    {
        /// <summary>
        /// The Data folder copied next to the test assembly, or else the repository's src/Data.
        /// </summary>
        private static string DataFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            if (Directory.Exists(Path.Combine(dir.FullName, "Data")))
            {
                return Path.Combine(dir.FullName, "Data");
            }
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Data")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "src", "Data");
        }

        [Fact]
        public void Constructor_LoadsTheShippedDataFiles()
        {
            AppData data = new AppData(DataFolder());

            Assert.NotEqual("menuFile", data.MultiLang.GetStringByID("menuFile"));
            Assert.Equal(2, data.MultiLang.Languages.Count);
            Assert.Same(data.MultiLang.DefaultLanguage, data.CurrentLanguage);
            Assert.NotNull(data.Icons.GetIcon(data.CurrentLanguage.Icon));
            Assert.True(data.ControllerManager.GetCount() > 0);
            // The simulated ESC reports this version; it must be known with its settings.
            Assert.NotNull(data.FirmwareManager.GetVersion("LT100"));
            foreach (FirmwareVersion version in data.FirmwareManager.Versions.Values)
            {
                Assert.NotNull(version.Controller);
                Assert.NotEmpty(version.Settings);
                Assert.NotEmpty(version.MemoryAreaSizes);
            }
        }

        [Fact]
        public void ApplyDisabledSettings_DisablesNamedKeysAndEnablesTheRest()
        {
            Dictionary<string, string> keyLists = new Dictionary<string, string>
            {
                { "A", "B , C" }, { "B", "" }, { "C", null }, { "D", "C" }
            };
            List<string> keys = new List<string>(keyLists.Keys);
            Dictionary<string, bool> disabled = new Dictionary<string, bool>();

            AppData.ApplyDisabledSettings(keys, k => k, k => keyLists[k], (k, d) => disabled[k] = d);
            Assert.False(disabled["A"]);
            Assert.True(disabled["B"]);
            Assert.True(disabled["C"]);
            Assert.False(disabled["D"]);

            // A no longer names B and C: B is enabled again, C stays disabled through D.
            keyLists["A"] = "";
            AppData.ApplyDisabledSettings(keys, k => k, k => keyLists[k], (k, d) => disabled[k] = d);
            Assert.False(disabled["B"]);
            Assert.True(disabled["C"]);
        }

        [Fact]
        public async Task SendPostReq_ReturnsTheServersVerdictOrTheConnectionError()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://localhost:" + port + "/";
            AppData data = new AppData(DataFolder()) { SignUpUrl = url };
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "action", "regTest" }, { "lh", data.LocalHash }, { "eml", "tester@example.com" }, { "cd", "B7" }
            };

            HttpListener server = SignUpServer.Start(url);
            try
            {
                Assert.Equal("1", await data.SendPostReq(form));
                form["eml"] = "tester.example.com";
                Assert.Equal("Invalid email address", await data.SendPostReq(form));
            }
            finally
            {
                server.Stop();
            }

            // Nobody listens any more: the failure comes back as text, not as an exception.
            form["eml"] = "tester@example.com";
            Assert.NotEqual("1", await data.SendPostReq(form));
        }
    }
}
