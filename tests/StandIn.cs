extern alias server;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    // Starts the stand-in web once for the whole run and points every request of this process at it.
    static class StandIn
    {
        private static server::StandInServer web;

        public static server::StandInServer Web
        {
            get
            {
                if (web == null)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    web = server::StandInServer.Start(port);
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
                }
                return web;
            }
        }

        // Waits until the condition holds, failing the test after the timeout.
        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(50);
            }
        }
    }
}
