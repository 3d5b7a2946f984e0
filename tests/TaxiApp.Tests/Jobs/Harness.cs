using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaxiApp.Tests.Jobs
{
    /// <summary>
    /// Paths of the stand-ins, built beside this test assembly in the same configuration.
    /// </summary>
    static class Build
    {
        static readonly string Root = FindRoot();
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        public static string Output(string project, string assembly) =>
            Path.Combine(Root, "stubs", project, "bin", Configuration, "net10.0", assembly);

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "TaxiApp.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The backend stand-in on a loopback port; what it writes (the SMS texts) is kept.
    /// </summary>
    public sealed class Backend : IDisposable
    {
        readonly Process process;
        readonly ConcurrentQueue<string> output = new ConcurrentQueue<string>();

        public string Url { get; }

        public Backend() : this(Build.FreePort()) { }

        public Backend(int port)
        {
            Url = $"http://127.0.0.1:{port}";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(Build.Output("Backend", "Backend.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Url);
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var deadline = DateTime.Now.AddSeconds(30);
            while (!output.Any(l => l.Contains("Now listening")))
            {
                Assert.True(DateTime.Now < deadline && !process.HasExited, "the backend did not start");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The code in the last SMS the backend sent to the number.
        /// </summary>
        public string SmsCode(string number)
        {
            // The backend's output arrives on its own thread, so the line may still be on its way.
            for (var tries = 0; ; tries++)
            {
                var sms = output.Select(l => Regex.Match(l, $@"SMS to {number}: (\S+)")).LastOrDefault(m => m.Success);
                if (sms != null || tries == 100)
                    return sms?.Groups[1].Value;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The orders the backend stored, as it writes them; waits a while for the expected count.
        /// </summary>
        public string[] StoredOrders(int expected)
        {
            for (var tries = 0; ; tries++)
            {
                var orders = output.Where(l => l.StartsWith("Order ")).ToArray();
                if (orders.Length >= expected || tries == 100)
                    return orders;
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            try { process.Kill(true); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    /// <summary>
    /// The device stand-in running the app: commands in, screens out.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly Process process;
        readonly bool ownData;

        public string DataFolder { get; }
        public string Screen { get; private set; }

        public Phone(string backendUrl, string dataFolder = null, params string[] options)
        {
            ownData = dataFolder == null;
            DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("taxiapp-phone-").FullName;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, StandardOutputEncoding = Encoding.UTF8, StandardInputEncoding = new UTF8Encoding(false)
            };
            foreach (var arg in new[] { Build.Output("Device", "Device.dll"), "--data", DataFolder, "--backend", backendUrl }.Concat(options))
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        string ReadScreen()
        {
            var lines = new StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "> ")
                lines.AppendLine(line);
            return lines.ToString();
        }

        /// <summary>
        /// Runs one device command and answers the screen after it.
        /// </summary>
        public string Do(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return Screen = ReadScreen();
        }

        /// <summary>
        /// Activates the app for the number with the code from the backend's SMS.
        /// </summary>
        public string Activate(Backend backend, string number)
        {
            Do($"type Telefonnummer = {number}");
            Do("tap Påbegynd aktivering");
            Do("tap Ok");
            Do($"type 000000 = {backend.SmsCode(number)}");
            return Do("tap Godkend aktivering");
        }

        /// <summary>
        /// Orders a taxi from the GPS position, without options, note or destination, and accepts
        /// the double confirmation; answers the screen with the thanks.
        /// </summary>
        public string OrderFromGps()
        {
            Do("tap Bestil Taxi");
            Do("tap location.png");
            Do("tap Videre");
            Do("tap Videre");
            Do("tap Bestil nu");
            return Do("tap Bestil");
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                if (!process.WaitForExit(10000))
                    process.Kill(true);
            }
            catch (Exception) { }
            process.Dispose();
            if (ownData)
                Directory.Delete(DataFolder, true);
        }
    }
}
