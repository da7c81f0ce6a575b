/*
 * Runs an in-process HTTP server that tests point at, and records every request so tests can check
 * which names and ranges were asked for. The constructor starts a thread that accepts requests and
 * gives each one its own thread. Answer reads the fault settings under the Requests lock, then
 * answers with 503, 404, a whole body or a byte range, written in 4096-byte chunks. Parallel test
 * runs are turned off for the assembly because every instance binds the same fixed port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Inst.Tests
{
    /// <summary>
    /// HTTP server on 127.0.0.1:18089 for the tests: serves Files with byte ranges, and can refuse the first
    /// requests, drop a response midway, leave out the length, or send slowly.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public const string Root = "http://127.0.0.1:18089/";
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// Counts down once per request and answers 503 while it was still positive, so a value of
        /// 2 fails the first two requests and lets the third through.
        /// </summary>
        public int FailFirst;
        /// <summary>
        /// A byte offset into the response body, with -1 meaning off. It is set back to -1 once a
        /// response has been cut.
        /// </summary>
        public int DropFirstAfter = -1;
        public bool NoLength;
        /// <summary>
        /// Milliseconds to sleep after each 4096-byte chunk.
        /// </summary>
        public int DelayPerChunk;
        private readonly HttpListener m_Listener = new HttpListener();

        public TestServer()
        {
            m_Listener.Prefixes.Add(Root);
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The files that stubs/make-site.sh made.</summary>
        public static TestServer FromSite()
        {
            TestServer server = new TestServer();
            // Goes five levels up from the build output directory to reach stubs/site.
            string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/site");
            foreach (string file in Directory.GetFiles(site))
                server.Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
            return server;
        }

        public static byte[] RandomBytes(int length)
        {
            byte[] data = new byte[length];
            // Seeding with the length makes the data repeatable, so the same length always gives
            // the same bytes.
            new Random(length).NextBytes(data);
            return data;
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends this loop and
                // its thread.
                try { context = m_Listener.GetContext(); }
                catch { return; }
                // A thread per request keeps a slow or stalled response from holding up the next
                // request.
                new Thread(() => Answer(context)) { IsBackground = true }.Start();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string name = context.Request.Url.AbsolutePath.TrimStart('/');
            string range = context.Request.Headers["Range"];
            bool fail, drop;
            lock (Requests)
            {
                Requests.Add(name + " " + range);
                // The decrement and the test happen together under the lock, so concurrent
                // requests each use up exactly one failure.
                fail = FailFirst-- > 0;
                drop = DropFirstAfter >= 0;
            }
            HttpListenerResponse response = context.Response;
            response.KeepAlive = false;
            byte[] data;
            if (fail || !Files.TryGetValue(name, out data))
            {
                response.StatusCode = fail ? 503 : 404;
                response.Close();
                return;
            }
            long from = 0, to = data.Length - 1;
            // When NoLength is set, the Range header is ignored and the whole file is sent with
            // status 200, chunked, without Content-Length or Accept-Ranges.
            if (range != null && !NoLength)
            {
                // For example, "bytes=1000-" gives from 1000 and to the last byte, and
                // "bytes=0-4095" gives 4096 bytes.
                string[] parts = range.Substring("bytes=".Length).Split('-');
                from = long.Parse(parts[0]);
                if (parts[1].Length > 0)
                    to = long.Parse(parts[1]);
                response.StatusCode = 206;
                response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + data.Length);
            }
            if (NoLength)
                response.SendChunked = true;
            else
            {
                response.AddHeader("Accept-Ranges", "bytes");
                response.ContentLength64 = to - from + 1;
            }
            // Errors while writing, such as the client disconnecting, are swallowed so the
            // answering thread just ends.
            try
            {
                for (long i = from; i <= to; i += 4096)
                {
                    // For example, with DropFirstAfter 8192 the chunks at offsets 0 and 4096 are
                    // sent, then the response is aborted, so the client gets exactly 8192 bytes.
                    if (drop && i - from >= DropFirstAfter)
                    {
                        DropFirstAfter = -1;
                        response.Abort();
                        return;
                    }
                    // The last chunk is cut to the remaining to - i + 1 bytes.
                    response.OutputStream.Write(data, (int)i, (int)Math.Min(4096, to - i + 1));
                    if (DelayPerChunk > 0)
                        Thread.Sleep(DelayPerChunk);
                }
                response.Close();
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            // Closing the listener makes GetContext throw in Serve, which stops the accepting
            // thread.
            m_Listener.Close();
        }
    }
}
