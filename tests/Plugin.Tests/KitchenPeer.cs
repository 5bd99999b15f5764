/*
 * Stands in for the kitchen server on a loopback port. The constructor picks a port, starts an
 * HttpListener on it and leaves Serve running in the background. Serve records each request in
 * Requests before answering it with the current Status and Body. Tests set Status and Body before
 * making calls and read Requests afterwards, or poll it with WaitFor when the request comes from
 * another thread. Dispose closes the listener, which ends the serve loop.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Tests
{
    /// <summary>
    /// The kitchen server's side on a loopback port: keeps every request and answers each with
    /// Status and Body.
    /// </summary>
    public sealed class KitchenPeer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public KitchenPeer()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped right away
            // so that the HttpListener can take that port under the same Url.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Serve is started without being awaited, so the constructor returns while the loop
            // keeps waiting for requests.
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>
        /// The default is 204 with no Body, which is enough for calls that only send data.
        /// </summary>
        public HttpStatusCode Status { get; set; } = HttpStatusCode.NoContent;

        public string Body { get; set; }

        /// <summary>
        /// The queue is a concurrent one because Serve adds to it on a pool thread while the test
        /// reads it. Token is the raw Authorization header value and is null when the header is
        /// absent, and Body is an empty string when nothing was sent.
        /// </summary>
        public ConcurrentQueue<(string Method, string Path, string Token, string Body)> Requests { get; } =
            new ConcurrentQueue<(string Method, string Path, string Token, string Body)>();

        /// <summary>
        /// The first request to the path, waiting up to the given seconds for it.
        /// </summary>
        public (string Method, string Path, string Token, string Body) WaitFor(string path, int seconds = 10)
        {
            // The queue is checked every 50 ms. After the timeout, for example 10 seconds, it
            // returns the default tuple with all fields null instead of throwing.
            var watch = Stopwatch.StartNew();

            while (!Requests.Any(request => request.Path == path) && watch.Elapsed < TimeSpan.FromSeconds(seconds))
                Thread.Sleep(50);

            return Requests.FirstOrDefault(request => request.Path == path);
        }

        private async Task Serve()
        {
            // Once Dispose closes the listener, the loop stops, either at this check or when the
            // pending GetContextAsync fails.
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var request = context.Request;

                // The request is recorded before the response is sent, so a synchronous client
                // call has already been added to Requests by the time it returns.
                using (var reader = new StreamReader(request.InputStream))
                {
                    Requests.Enqueue((request.HttpMethod, request.Url.AbsolutePath,
                        request.Headers["Authorization"], reader.ReadToEnd()));
                }

                // Status and Body are read for each request, so a test can change them between
                // calls and later requests get the new answer.
                context.Response.StatusCode = (int)Status;
                // A null Body sends the status alone, with no content type.
                if (Body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(Body);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }

                // Closing the response sends it and ends this request, so the loop can wait for
                // the next one.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
