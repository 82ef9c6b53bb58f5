/*
 * Starts the built stubs/PacdServer with dotnet on a free loopback port, passing the server type
 * and a fresh temporary cards folder on the command line, and waits until the port accepts
 * connections. Tests build sign-in data with AuthInfo and read back what was sent through Cards,
 * which parses every stored JSON file of one directory. xUnit creates one instance for the
 * "server" collection and disposes it afterwards, which kills the process and deletes the cards
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WindowsFormsApplication3.Tests
{
    /// <summary>
    /// Runs stubs/PacdServer (built with the tests) on a free loopback port with its own cards folder.
    /// </summary>
    public sealed class PacdServer : IDisposable
    {
        /// <summary>
        /// These must match a user configured for the server, and every endpoint refuses any other
        /// pair.
        /// </summary>
        public const string UserID = "demo";
        public const string Password = "demo-pass";

        private readonly Process process;

        public string Url { get; }
        /// <summary>
        /// A GUID in the folder name keeps servers that run at the same time, such as the onpremise
        /// one, from sharing cards.
        /// </summary>
        public string CardsFolder { get; } = Path.Combine(Path.GetTempPath(), "pacd-cards-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit's collection fixture uses this parameterless constructor, so the shared server is
        /// of type cloud.
        /// </summary>
        public PacdServer() : this("cloud") { }

        internal PacdServer(string serverType)
        {
            int port = FreePort();
            Url = "http://127.0.0.1:" + port;
            // Walks up from the test binaries' folder to the first ancestor that contains a stubs
            // folder.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // --urls, --ServerType and --CardsFolder become configuration values that the server
            // reads; the folder is quoted in case its path has spaces.
            process = Process.Start(new ProcessStartInfo("dotnet", $"PacdServer.dll --urls {Url} --ServerType {serverType} --CardsFolder \"{CardsFolder}\"")
            {
                WorkingDirectory = Path.Combine(root, "stubs", "PacdServer", "bin", "Debug", "net10.0"),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Output is redirected and drained into an empty handler, so the child cannot block on
            // a full pipe.
            process.OutputDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            // Polls every 100 ms for up to 300 tries, about 30 seconds, and fails early if the
            // process has exited.
            for (int i = 0; !Listening(port); i++)
            {
                Assert.True(i < 300 && !process.HasExited, "the stand-in server did not start");
                Thread.Sleep(100);
            }
        }

        public AuthInfo AuthInfo(string ocrTypes = "ja,en") =>
            new AuthInfo { HostName = Url, UserID = UserID, Password = Password, OcrTypes = ocrTypes };

        /// <summary>The cards stored in one directory, each as its JSON fields.</summary>
        public List<JObject> Cards(string directoryType, string id)
        {
            var folder = Path.Combine(CardsFolder, directoryType, id);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.json").Select(file => JObject.Parse(File.ReadAllText(file))).ToList()
                : new List<JObject>();
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the operating system choose a free port, which is released
            // again before it is returned.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A successful TCP connect means the server is listening; a refused connection raises
        /// SocketException.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // The process must have ended before its cards folder is deleted.
            process.Kill();
            process.WaitForExit();
            if (Directory.Exists(CardsFolder)) Directory.Delete(CardsFolder, true);
        }
    }

    /// <summary>
    /// Binds the collection name "server", used by FormTests and PacdApiClientTests, to one shared
    /// PacdServer.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<PacdServer> { }
}
