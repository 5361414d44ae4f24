/*
 * Serves the bodies in Files by request path over HTTP, on a loopback port chosen at construction.
 * Tests fill Files, call Start and pass Host to the code under test. A background thread answers
 * one request at a time until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Updater.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that serves fixed bodies by path.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Host;
        HttpListener listener;

        public TestServer()
        {
            // Binding to port 0 lets the system pick a free port, and the probe stops at once so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Host);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Dispose closes the listener, which ends the thread.
                    return;
                }
                if (Files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    // A path not in Files gets a 404 with no body.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // The listener is null if Start was never called.
            listener?.Close();
        }
    }
}
