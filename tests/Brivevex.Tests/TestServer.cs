using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brivevex.Tests
{
    /// <summary>
    /// A back-office server on 127.0.0.1: records each request's path and form fields and answers
    /// with what `answer` gives for the path (status 200 unless the text starts with "500 ").
    /// </summary>
    class TestServer : IDisposable
    {
        public readonly List<KeyValuePair<string, Dictionary<string, string>>> requests = new List<KeyValuePair<string, Dictionary<string, string>>>();
        public readonly string url;
        readonly HttpListener listener = new HttpListener();

        public TestServer(Func<string, string> answer)
        {
            // Port 0 lets the system choose a free port; the probe is stopped so the listener can
            // bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(url + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, and returning here ends
                    // the loop.
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    Dictionary<string, string> form = new Dictionary<string, string>();
                    foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split('=');
                        // Form encoding writes spaces as '+', which UnescapeDataString leaves as
                        // is, so '+' is replaced first.
                        form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
                    }
                    string path = context.Request.Url.AbsolutePath;
                    // This loop runs on a pool thread while the tests read the same list.
                    lock (requests) requests.Add(new KeyValuePair<string, Dictionary<string, string>>(path, form));
                    string reply = answer(path);
                    // For example, "500 {}" answers with status 500 and the body "{}".
                    if (reply.StartsWith("500 ")) { context.Response.StatusCode = 500; reply = reply.Substring(4); }
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// A fresh store in a temporary folder, made as the program makes it, with the server
        /// setting pointed at this server.
        /// </summary>
        public static void newStore(string hostname)
        {
            // Each call gets a new folder, so every store starts out empty.
            BrivevexConfig.LOCAL_DIRECTORY = Path.Combine(Path.GetTempPath(), "brivevex-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(BrivevexConfig.LOCAL_DIRECTORY);
            // Config is static, so state left by an earlier test is reset here; this is also why
            // tests run one at a time.
            BrivevexConfig.ACCESS_TOKEN = null;
            BrivevexConfig.CURRENT_CAMPAIGN_DATA = "";
            BrivevexConfig.API_HOSTNAME = hostname;
            BrivevexConfig.checkCachedDeviceInfo();
            BrivevexConfig.GetServerSettingURL();
        }
    }
}
