using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KNmPelrelioBD;

namespace KNmPelrelioBD.Tests
{
    /// <summary>
    /// The stand-in application server, run as its own process on a free local port. Each test
    /// starts its own and holds one session with it: Mono's net.tcp listener now and then leaves
    /// a later client of the same server unanswered.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public readonly string Port;
        readonly List<string> printed = new List<string>();
        Process process;

        public StandIn()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        /// <summary>Starts the stand-in on this port, forgetting what it printed before.</summary>
        public void Start()
        {
            lock (printed) printed.Clear();
            ManualResetEvent listening = new ManualResetEvent(false);
            process = new Process { StartInfo = new ProcessStartInfo("mono", "AppServer.exe " + Port + " Clientes Pedidos")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            } };
            process.OutputDataReceived += (sender, e) =>
            {
                lock (printed) printed.Add(e.Data);
                listening.Set();
            };
            process.Start();
            process.BeginOutputReadLine();
            listening.WaitOne(TimeSpan.FromSeconds(30));
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>Whether the stand-in printed this line, waiting a little for its output.</summary>
        public bool Printed(string line)
        {
            for (int i = 0; i < 50; i++)
            {
                lock (printed) if (printed.Contains(line)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>A KNmPelrelio connected as a COM host does it.</summary>
        public KNmPelrelio Connected()
        {
            KNmPelrelio server = new KNmPelrelio();
            server.Set_Appserver("localhost", Port);
            return server;
        }

        /// <summary>Connected and logged in.</summary>
        public KNmPelrelio LoggedIn()
        {
            KNmPelrelio server = Connected();
            object data;
            string error;
            server.ProgramLogin(new object[] { "ana" }, out data, out error);
            return server;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
