// A small HTTP/1.1 server on the loopback address for the stand-ins of outside servers. Runs reach
// it through the standard http_proxy setting, so it receives absolute URLs and serves each host
// name with the site registered for it. A request for a host with no site gets no answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Feeds
{
    public sealed class LoopbackRequest
    {
        public string Host { get; internal set; }
        public string Path { get; internal set; }
        public string Body { get; internal set; }
    }

    public sealed class LoopbackResponse
    {
        public LoopbackResponse(int status, string body)
        {
            Status = status;
            Body = body;
        }

        public int Status { get; }
        public string Body { get; }
    }

    public sealed class LoopbackHttpServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<string, Func<LoopbackRequest, LoopbackResponse>> _sites = new Dictionary<string, Func<LoopbackRequest, LoopbackResponse>>();

        public LoopbackHttpServer()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "loopback http" }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>The address to put in http_proxy.</summary>
        public string Url => "http://127.0.0.1:" + Port;

        /// <summary>Serves a host name with a site; "*" serves every host that has none of its own; null removes it.</summary>
        public void Serve(string host, Func<LoopbackRequest, LoopbackResponse> site)
        {
            lock (_sites)
            {
                if (site == null) _sites.Remove(host);
                else _sites[host] = site;
            }
        }

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(client));
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    LoopbackRequest request = Read(stream);
                    Func<LoopbackRequest, LoopbackResponse> site;
                    lock (_sites)
                    {
                        if (!_sites.TryGetValue(request.Host, out site)) _sites.TryGetValue("*", out site);
                    }
                    if (site == null) return;
                    LoopbackResponse response = site(request);
                    byte[] body = Encoding.UTF8.GetBytes(response.Body ?? "");
                    // The reason phrase is only OK or Error, whereas HTTP gives each code its own,
                    // so a 404 goes out as "404 Error", not "404 Not Found".
                    string head = "HTTP/1.1 " + response.Status + " " + (response.Status < 400 ? "OK" : "Error") + "\r\n" +
                                  "Content-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException)
                {
                }
            }
        }

        private static LoopbackRequest Read(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0) throw new IOException("Connection closed");
                head.Add((byte)b);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] requestLine = lines[0].Split(' ');
            string host = "", target = requestLine[1];
            int length = 0;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                if (name == "host") host = value.Split(':')[0];
                if (name == "content-length") length = int.Parse(value);
            }
            if (Uri.TryCreate(target, UriKind.Absolute, out Uri absolute))
            {
                host = absolute.Host;
                target = absolute.PathAndQuery;
            }
            // The body is read by Content-Length only; a chunked request body, which HTTP/1.1
            // allows, is not decoded.
            var body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(body, read, length - read);
                if (n <= 0) throw new IOException("Connection closed");
                read += n;
            }
            return new LoopbackRequest { Host = host, Path = target.Split('?')[0], Body = Encoding.UTF8.GetString(body) };
        }
    }
}
