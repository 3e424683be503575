/*
 * Launches the built CloudService as a child dotnet process, polls it until it answers, and then
 * points the program's process-wide SOAP proxies and the WebClientModel singleton at it. Every
 * class in the "cloud" collection shares this one process and data folder. Dispose stops the
 * process but leaves the redirected URLs in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using PCB_Client.WebService;
using Xunit;

namespace PCB_Client.Tests
{
    /// <summary>
    /// Starts the built cloud stand-in (stubs/CloudService) on a free loopback port with an empty
    /// data folder and points the program's shared proxies at it.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        /// <summary>
        /// A new folder per fixture, passed with --data; tests read the SMS outbox and messages.txt
        /// from it.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "cloud_" + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        private readonly Process process;

        public CloudFixture()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped so the
            // service can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port;

            // tests/PCB_Client.Tests/bin/<Configuration>/net48/ → stubs/CloudService/bin/<Configuration>/net10.0/
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            // Five Parent steps go from the net48 folder up through the configuration, bin,
            // PCB_Client.Tests and tests folders to the root; the service must be built in the
            // same configuration, which output.Parent.Name supplies.
            string root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            string dll = Path.Combine(root, "stubs", "CloudService", "bin", output.Parent.Name, "net10.0", "CloudService.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {BaseUrl} --data \"{DataDir}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Reading the redirected output keeps the child's pipe drained.
            process.BeginOutputReadLine();

            using (var http = new HttpClient())
            {
                // Retries while i is below 100, about 30 seconds in all; the 101st failure escapes
                // the filter and fails the fixture.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        http.GetStringAsync(BaseUrl + "/CommonService/GetIp").Wait();
                        break;
                    }
                    catch (Exception) when (i < 100)
                    {
                        Thread.Sleep(300);
                    }
                }
            }
            WebServiceModel.userws.Url = BaseUrl + "/UserService";
            WebServiceModel.businessws.Url = BaseUrl + "/BusinessService";
            PCB_Client.Models.Singleton<WebClientModel>.Instance().endPoint = BaseUrl + "/oss";
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// Test classes marked [Collection("cloud")] get this one fixture instance, and xUnit runs them
    /// one after another.
    /// </summary>
    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudFixture>
    {
    }
}
