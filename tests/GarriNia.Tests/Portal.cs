/*
 * Runs the portal web app as a child dotnet process, once per test run, and publishes its address
 * to the app through the GARRINIA_API_URL variable. Because the process field is static, calls
 * after the first return at once. Start finds the solution folder from the test binaries, starts
 * the newest built VideoPortal.dll on a free loopback port, and kills the process when the test
 * process exits. It returns only after the server answers a data request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace GarriNia.Tests
{
    // Starts the portal stand-in once for the test run, on a free loopback port, and points the app at it.
    public static class Portal
    {
        static Process process;

        public static string Url { get; private set; }

        public static void Start()
        {
            if (process != null)
                return;

            var root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up parent folders until it reaches the one holding the solution file, whose
            // stubs folder holds the portal's build output.
            while (!File.Exists(Path.Combine(root.FullName, "GarriNia.slnx")))
                root = root.Parent;
            // Several builds can exist, for example Debug and Release; the most recently written
            // one is run.
            var dll = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "VideoPortal", "bin"), "VideoPortal.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();

            int port = FreePort();

            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill(true);
            Url = $"http://127.0.0.1:{port}/api/";
            Environment.SetEnvironmentVariable("GARRINIA_API_URL", Url);

            using (var client = new HttpClient())
            {
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        // Any HTTP answer, even an error status, ends the wait, since GetAsync
                        // fails only when no connection is made; 100 tries 100 ms apart allow
                        // about ten seconds.
                        client.GetAsync(Url + "TechTipVideos/data?langCode=1033").Result.Dispose();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new TimeoutException("The portal stand-in did not start");
        }

        // A loopback port that nothing listens on now.
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped straight away so
            // the caller can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
