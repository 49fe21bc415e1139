// Stand-in plumbing for the web API stand-ins (app store, updates, site designer): a small HTTP server on
// 127.0.0.1 at a free port whose every request is answered by the function it is given.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs
{
    public static class LoopbackServer
    {
        /// <summary>Answers one request: its status code, content type and body.</summary>
        public delegate int Answer(HttpListenerRequest request, out string contentType, out byte[] body);

        /// <summary>Starts a server and returns its base address, "http://127.0.0.1:&lt;port&gt;/".</summary>
        public static string Start(Answer answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => ListenAsync(listener, answer));
            return url;
        }

        private static async Task ListenAsync(HttpListener listener, Answer answer)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(context, answer));
            }
        }

        private static void Serve(HttpListenerContext context, Answer answer)
        {
            var response = context.Response;
            try
            {
                byte[] body;
                string contentType;
                int status;
                try
                {
                    status = answer(context.Request, out contentType, out body);
                }
                catch (Exception e)
                {
                    status = 500;
                    contentType = "text/plain";
                    body = System.Text.Encoding.UTF8.GetBytes(e.Message);
                }
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
                // The client went away.
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }
    }
}
