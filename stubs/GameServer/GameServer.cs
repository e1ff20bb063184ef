// Stand-in for the game's server (a PHP server, not rebuilt). Served on the loopback server for the
// host the settings name, it checks that each call's data2 is the signature of its data with the
// same hash as the client, and answers each command with the reply the run or test gave for it
// (a map, or a folder of <command>.json files), or {"result":1,"errorCode":0} when it was given none.
// A bad signature gets the BadSign error (10). It keeps none of the server's rules.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Feeds;

namespace GameServer
{
    public sealed class ReceivedCall
    {
        public string Command { get; internal set; }
        public string Data { get; internal set; }
        public string Data2 { get; internal set; }
    }

    public sealed class GameServer
    {
        private readonly string _hash;
        private readonly Dictionary<string, string> _replies = new Dictionary<string, string>();

        public GameServer(string hash = "", string replyFolder = null)
        {
            _hash = hash;
            if (replyFolder == null) return;
            foreach (string file in Directory.GetFiles(replyFolder, "*.json", SearchOption.AllDirectories))
            {
                string command = Path.GetRelativePath(replyFolder, file).Replace('\\', '/');
                _replies[command.Substring(0, command.Length - ".json".Length)] = File.ReadAllText(file);
            }
        }

        public List<ReceivedCall> Received { get; } = new List<ReceivedCall>();

        /// <summary>The reply for a command, the text after the entry point ("user/login").</summary>
        public void Reply(string command, string json)
        {
            lock (_replies) _replies[command] = json;
        }

        public LoopbackResponse Handle(LoopbackRequest request)
        {
            int entry = request.Path.IndexOf(".php/");
            string command = entry < 0 ? request.Path.Trim('/') : request.Path.Substring(entry + ".php/".Length);
            var form = new Dictionary<string, string>();
            foreach (string pair in request.Body.Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2) form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
            }
            form.TryGetValue("data", out string data);
            form.TryGetValue("data2", out string data2);
            lock (Received) Received.Add(new ReceivedCall { Command = command, Data = data, Data2 = data2 });

            if (data == null || data2 != Md5(data + _hash)) return new LoopbackResponse(200, "{\"result\":0,\"errorCode\":10}");
            lock (_replies)
            {
                return new LoopbackResponse(200, _replies.TryGetValue(command, out string reply) ? reply : "{\"result\":1,\"errorCode\":0}");
            }
        }

        private static string Md5(string text)
        {
            var sb = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
