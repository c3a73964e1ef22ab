/*
 * Tests the API server in three ways: hosting the authentication service over net.tcp in this
 * process and calling it through a WCF channel, reading a server configuration file, saving it and
 * reading it back, and starting the host executable under mono to drive its JSON endpoints over
 * HTTP. Each test makes a fresh SampleLibrary copy and calls WriteConfiguration to write an
 * APIServerConfig.xml into that copy's folder. Tests then adjust the file with plain text
 * replacements before loading it. Tests that really listen take their port from FreePort. Servers
 * are closed or stopped in finally blocks, so a failed assertion does not leave a listener
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Text.RegularExpressions;
using Belbedor.API.Configuration;
using Belbedor.API.Security;
using Belbedor.API.Server;
using Belbedor.Framework.TestHelpers;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Belbedor.Tests.Api
{
    [TestClass]
    public class ServerTests
    {
        /// <summary>
        /// Written as the TokenEncryption key by WriteConfiguration; the configuration test
        /// compares against it to check that the key is read back unchanged.
        /// </summary>
        private const string TokenKey = "test-token-key";

        /// <summary>
        /// Writes a minimal configuration: the one library "Sample" pointing at the copied file,
        /// the token key, an HTTP base address on the given port, JSON enabled with SOAP, ASP and
        /// TCP disabled, and three allowed failed attempts. Callers change it with exact-text
        /// Replace calls. If the spelling here changes, those replacements match nothing and
        /// quietly leave the text as it was.
        /// </summary>
        private static string WriteConfiguration(SampleLibrary library, int port)
        {
            string path = Path.Combine(library.Folder, "APIServerConfig.xml");
            System.IO.File.WriteAllText(path, string.Format(
                "<APIServerConfig Version=\"1.0\"><Libraries><Library Alias=\"Sample\" Type=\"Jet\" Path=\"{0}\" /></Libraries>" +
                "<TokenEncryption Key=\"{1}\" /><Endpoints BaseAddressHTTP=\"http://127.0.0.1:{2}/\">" +
                "<Endpoint Type=\"JSON\" Enabled=\"true\" /><Endpoint Type=\"SOAP\" Enabled=\"false\" /><Endpoint Type=\"ASP\" Enabled=\"false\" /><Endpoint Type=\"TCP\" Enabled=\"false\" />" +
                "</Endpoints><UserAccessLimiter MaxFailedAttempts=\"3\" /></APIServerConfig>", library.FilePath, TokenKey, port));
            return path;
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused loopback port. Stopping the listener
        /// right away frees that number for the server the test starts next.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // LocalEndpoint holds the port the system assigned only after Start has bound the
            // socket.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [TestMethod]
        public void ApiLoginTakesTheLibraryFromTheRequestsHostName()
        {
            using (var library = new SampleLibrary())
            {
                int port = FreePort();
                // Here 8799 is only text for the next Replace to find. It swaps the HTTP base
                // address for a net.tcp one on the free port, turns JSON off and turns TCP on, so
                // the host listens only over net.tcp.
                string path = WriteConfiguration(library, 8799);
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path)
                    .Replace("BaseAddressHTTP=\"http://127.0.0.1:8799/\"", "BaseAddressTCP=\"net.tcp://127.0.0.1:" + port + "/\"")
                    .Replace("<Endpoint Type=\"JSON\" Enabled=\"true\" />", "<Endpoint Type=\"JSON\" Enabled=\"false\" />")
                    .Replace("<Endpoint Type=\"TCP\" Enabled=\"false\" />", "<Endpoint Type=\"TCP\" Enabled=\"true\" />"));
                ServerApplicationContext context = ServerApplicationContext.Load(path);
                // The host gets the context's authentication service instance and the loaded
                // configuration, so it serves the library set up in this file.
                var host = new APIServiceHost(context.GetServiceInstance(typeof(Belbedor.API.Services.Authentication)), context.Configuration);
                host.Open();
                try
                {
                    // The channel always connects to 127.0.0.1. Which host name the server sees is
                    // set separately for each call through the message's To header.
                    var factory = new ChannelFactory<Belbedor.API.Services.IAuthentication>(new NetTcpBinding(), "net.tcp://127.0.0.1:" + port + "/Authentication");
                    var channel = factory.CreateChannel();
                    Belbedor.API.Dto.LoginResponse response;
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        // The connection still goes to the loopback address, but the addressed
                        // host becomes sample.example.org, whose first label matches the alias
                        // Sample apart from case. The username and password in the call carry no
                        // library, so a successful login means the library came from this host
                        // name.
                        OperationContext.Current.OutgoingMessageHeaders.To = new Uri("net.tcp://sample.example.org:" + port + "/Authentication");
                        response = channel.ApiLogin("admin", "admin", null);
                    }
                    Assert.AreEqual(Belbedor.API.Dto.LoginResult.Success, response.Result);
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        // The token goes as a SOAP header named TokenName in the given namespace.
                        // IsLoggedIn returning true shows that the server accepts the token
                        // ApiLogin returned.
                        OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(WcfUserCredentialsProvider.TokenName, "http://belbedor.api", response.Token));
                        Assert.IsTrue(channel.IsLoggedIn());
                    }
                    using (new OperationContextScope((IContextChannel)channel))
                    {
                        // When To names a bare IP address there is no host name to match, so the
                        // same credentials yield FailureDatabaseNotFound.
                        OperationContext.Current.OutgoingMessageHeaders.To = new Uri("net.tcp://127.0.0.1:" + port + "/Authentication");
                        Assert.AreEqual(Belbedor.API.Dto.LoginResult.FailureDatabaseNotFound, channel.ApiLogin("admin", "admin", null).Result);
                    }
                    // A failing operation's exception details stay on the server (here: a domain that Mono cannot look up).
                    MsTestHelper.AssertExceptionThrown<FaultException>(() => channel.LoginWithRemoteActiveDirectory("Sample", @"CORP\anna", "anna"));
                    ((IClientChannel)channel).Close();
                }
                finally
                {
                    // Closing in finally releases the port even when an assertion above throws.
                    host.Close();
                }
            }
        }

        [TestMethod]
        public void TheServerConfigurationLoadsAndSaves()
        {
            using (var library = new SampleLibrary())
            {
                // A fixed port is enough here because this test only reads and writes the file and
                // never opens a listener.
                string path = WriteConfiguration(library, 8799);
                // Adds Secure to the JSON endpoint and two more libraries, one with an explicit
                // end tag and one self-closing, so that both element forms go through the reader.
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path)
                    .Replace("<Endpoint Type=\"JSON\" Enabled=\"true\" />", "<Endpoint Type=\"JSON\" Enabled=\"true\" Secure=\"true\" />")
                    .Replace("</Libraries>", "<Library Alias=\"Closed\" Type=\"Jet\" Path=\"closed.xml\"></Library><Library Alias=\"Last\" Type=\"Jet\" Path=\"last.xml\" /></Libraries>"));
                var configuration = new APIServerConfiguration(path);

                Assert.AreEqual(TokenKey, configuration.TokenEncryptionKey);
                Assert.AreEqual(new Uri("http://127.0.0.1:8799/"), configuration.HttpBaseAddress);
                Assert.IsTrue(configuration.Endpoints[APIServerEndpointType.Json].IsEnabled);
                Assert.IsTrue(configuration.Endpoints[APIServerEndpointType.Json].IsSecure);
                // Aliases keep document order: "Sample" from WriteConfiguration first, then
                // "Closed" and "Last" as inserted.
                CollectionAssert.AreEqual(new[] { "Sample", "Closed", "Last" }, configuration.Libraries.Aliases);
                Assert.IsFalse(configuration.Endpoints[APIServerEndpointType.Tcp].IsEnabled);
                Assert.AreEqual(library.FilePath, ((JetLibraryConfiguration)configuration.Libraries["Sample"]).Path);
                Assert.AreEqual(3, configuration.UserAccessLimiter.MaxFailedAttempts);

                configuration.Endpoints[APIServerEndpointType.Tcp].IsEnabled = true;
                configuration.Endpoints[APIServerEndpointType.Json].IsSecure = false;
                // The "Closed" object is fetched before Clear and renamed afterwards. A reloaded
                // count of 1 shows that only "Second", added after Clear, is saved, and the
                // detached object's rename does not come back.
                LibraryConfigurationBase closed = configuration.Libraries["Closed"];
                configuration.Libraries.Clear();
                closed.Alias = "Renamed";
                configuration.Libraries.Add(new JetLibraryConfiguration("Second", "second.xml"));
                configuration.Save(path);
                // A new instance reads the saved file, so the checks below test what reached disk
                // rather than the state in memory.
                var reloaded = new APIServerConfiguration(path);

                Assert.IsTrue(reloaded.Endpoints[APIServerEndpointType.Tcp].IsEnabled);
                Assert.IsFalse(reloaded.Endpoints[APIServerEndpointType.Json].IsSecure);
                Assert.AreEqual(1, reloaded.Libraries.Count);
                // MaxFailedAttempts was never edited; it still reads 3, so Save writes back
                // settings it did not touch.
                Assert.AreEqual(3, reloaded.UserAccessLimiter.MaxFailedAttempts);

                // A Logging element inside a larger document leaves the reader on what follows it.
                var reader = System.Xml.XmlReader.Create(new StringReader("<Config><Logging><TraceLog Level=\"Info\" /> <FileLog Level=\"Debug\" /> </Logging><After /></Config>"));
                // ReadToDescendant leaves the reader on the Logging start element, where ReadXml
                // takes over.
                reader.ReadToDescendant("Logging");
                var logging = new LoggingConfiguration();
                logging.ReadXml(reader);
                // The FileLog level is still found after the preceding TraceLog element and the
                // whitespace between them.
                Assert.AreEqual(LogLevel.Debug, logging.FileLogLevel);
                Assert.AreEqual("After", reader.LocalName);
            }
        }

        [TestMethod]
        public void TheStartedServerAnswersJsonCallsOfATokensUser()
        {
            using (var library = new SampleLibrary())
            {
                int port = FreePort();
                // This test needs a real HTTP listener, so the configuration takes the free port.
                string configuration = WriteConfiguration(library, port);
                // Runs the host executable under mono from the test output folder and quotes the
                // configuration path in case it contains spaces. Standard output carries the
                // host's startup lines. Standard input is redirected so that the finally block can
                // close it before waiting for the process to exit.
                var start = new ProcessStartInfo("mono", "Belbedor.API.Host.exe \"" + configuration + "\"")
                {
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                using (Process server = Process.Start(start))
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    try
                    {
                        var endpoints = new List<string>();
                        string line;
                        // Reads startup lines until one begins with "Listening" and keeps every
                        // earlier line as an endpoint description. This also makes the test wait
                        // until the host is listening before it sends requests. If the process
                        // ends first, ReadLine returns null and the loop stops.
                        while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening"))
                        {
                            endpoints.Add(line);
                        }
                        string baseAddress = "http://127.0.0.1:" + port + "/";
                        CollectionAssert.Contains(endpoints, "JSON " + baseAddress + "Authentication/json");
                        CollectionAssert.Contains(endpoints, "JSON " + baseAddress + "Topic/json");

                        // Posts a JSON body to baseAddress plus the operation and adds the token
                        // as a request header only when one is given. Reading .Result blocks until
                        // the response arrives.
                        Func<string, string, string, HttpResponseMessage> post = (operation, body, sentToken) =>
                        {
                            var request = new HttpRequestMessage(HttpMethod.Post, baseAddress + operation) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
                            if (sentToken != null)
                            {
                                request.Headers.Add(WcfUserCredentialsProvider.TokenName, sentToken);
                            }
                            return client.SendAsync(request).Result;
                        };

                        // Without a token, IsLoggedIn answers false instead of failing.
                        // GetInformation is refused with 401 and a JSON body naming
                        // AuthenticationException.
                        Assert.AreEqual("{\"IsLoggedInResult\":false}", post("Authentication/json/IsLoggedIn", "{}", null).Content.ReadAsStringAsync().Result);
                        HttpResponseMessage refused = post("Library/json/GetInformation", "{}", null);
                        Assert.AreEqual(HttpStatusCode.Unauthorized, refused.StatusCode);
                        StringAssert.Contains(refused.Content.ReadAsStringAsync().Result, "\"Type\":\"AuthenticationException\"");

                        HttpResponseMessage login = post("Authentication/json/Login", "{\"libraryAlias\":\"Sample\",\"username\":\"admin\",\"password\":\"admin\"}", null);
                        // The regex takes the token only from a response whose Result is 0. The
                        // JSON writer escapes "/" as "\/", so the Replace restores the raw token;
                        // for example ab\/cd becomes ab/cd.
                        string token = Regex.Match(login.Content.ReadAsStringAsync().Result, "\"Result\":0,\"Token\":\"([^\"]+)\"").Groups[1].Value.Replace("\\/", "/");
                        // Single() requires exactly one Set-Cookie header. Split(';')[0] drops the
                        // cookie attributes and leaves name=value, which must be the token.
                        string cookie = login.Headers.GetValues("Set-Cookie").Single().Split(';')[0];
                        Assert.AreEqual(WcfUserCredentialsProvider.TokenName + "=" + token, cookie);
                        // The trailing comma pins the whole number, so for example a Result of 12
                        // does not pass as 1.
                        StringAssert.Contains(post("Authentication/json/Login", "{\"libraryAlias\":\"Sample\",\"username\":\"admin\",\"password\":\"wrong\"}", null).Content.ReadAsStringAsync().Result, "\"Result\":" + (int)Belbedor.API.Dto.LoginResult.FailureIncorrectUsernameOrPassword + ",");

                        var withCookie = new HttpRequestMessage(HttpMethod.Post, baseAddress + "Library/json/GetInformation") { Content = new StringContent("{}", Encoding.UTF8, "application/json") };
                        // Sends two cookies: first one named "old" plus TokenName with the value
                        // "expired", then the real one. GetInformation succeeding shows that the
                        // server uses the cookie whose name matches exactly, not one whose name
                        // only ends with TokenName.
                        withCookie.Headers.Add("Cookie", "old" + cookie.Replace(token, "expired") + "; " + cookie);
                        StringAssert.Contains(client.SendAsync(withCookie).Result.Content.ReadAsStringAsync().Result, "\"Title\":\"Sample library\"");
                        // Creates a folder under folder 2 using the token header. GetChildren then
                        // lists it, which shows the new folder was stored and can be read back.
                        StringAssert.Contains(post("Folder/json/Create", "{\"parentFolderId\":2,\"name\":\"Guides\"}", token).Content.ReadAsStringAsync().Result, "\"Name\":\"Guides\",\"ParentFolderId\":2");
                        StringAssert.Contains(post("Folder/json/GetChildren", "{\"parentFolderId\":2}", token).Content.ReadAsStringAsync().Result, "\"Name\":\"Guides\"");
                        HttpResponseMessage logout = post("Authentication/json/Logout", "{}", token);
                        Assert.AreEqual(HttpStatusCode.OK, logout.StatusCode);
                        // Logout clears the cookie by sending it with an empty value. The headers
                        // are joined because more than one Set-Cookie header may be present.
                        StringAssert.Contains(string.Join(";", logout.Headers.GetValues("Set-Cookie")), WcfUserCredentialsProvider.TokenName + "=;");
                    }
                    finally
                    {
                        // Closes standard input, then waits up to ten seconds for the host to exit
                        // and kills it otherwise, so the process does not outlive the test.
                        server.StandardInput.Close();
                        if (!server.WaitForExit(10000))
                        {
                            server.Kill();
                        }
                    }
                }
            }
        }
    }
}
