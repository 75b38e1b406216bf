extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    // Starts the stand-in web once for the whole run and points every request of this process at it.
    static class StandIn
    {
        private static server::StandInServer web;
        private static WebProxy proxy;

        public static server::StandInServer Web
        {
            get
            {
                if (web == null)
                {
                    // Binding port 0 lets the system pick a free port, which is read and then
                    // released so the server can bind it.
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    web = server::StandInServer.Start(port);
                    // The proxy is kept so Odd.Dispose can put it back.
                    WebRequest.DefaultWebProxy = proxy = new WebProxy("http://127.0.0.1:" + port);
                }
                return web;
            }
        }

        // Answers every request of this process with the given body (null: drops the connection, as a lost network does) until disposed.
        internal sealed class Odd : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public int Requests;

            public Odd(string body)
            {
                _ = Web;
                listener.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                new Thread(() =>
                {
                    try
                    {
                        // The loop only ends when Dispose stops the listener and the accept call
                        // throws one of the exceptions caught below.
                        while (true)
                            using (TcpClient client = listener.AcceptTcpClient())
                            using (var reader = new StreamReader(client.GetStream()))
                            {
                                Interlocked.Increment(ref Requests);
                                int length = 0;
                                // Reads header lines up to the blank line or end of stream;
                                // Substring(15) drops the header name and int.Parse accepts the
                                // leading space.
                                for (string line; !string.IsNullOrEmpty(line = reader.ReadLine());)
                                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
                                reader.Read(new char[length], 0, length);
                                // Leaving the block unanswered closes the client, so the caller
                                // sees a dropped connection.
                                if (body == null) continue;
                                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
                                // Content-Length counts UTF-8 bytes, so a body "é" sends 2.
                                byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                                client.GetStream().Write(head);
                                client.GetStream().Write(bytes);
                            }
                    }
                    catch (SocketException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }

        // Waits until the condition holds, failing the test after the timeout.
        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The condition is checked every 50 ms until the deadline passes.
                if (DateTime.Now > end) throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(50);
            }
        }
    }
}
