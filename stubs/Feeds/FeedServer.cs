// Stand-in for the public spreadsheet feed host and the file host that the parsers and the
// downloader read: serves the files of a folder it is given. A feed path
// /feeds/list/<sheet id>/<sheet number>/public/values maps to <folder>/<sheet id>/<sheet number>.json;
// any other path maps to the same path under the folder.
using System.IO;

namespace Feeds
{
    public sealed class FeedServer
    {
        private readonly string _folder;

        public FeedServer(string folder)
        {
            _folder = folder;
        }

        public LoopbackResponse Handle(LoopbackRequest request)
        {
            string[] parts = request.Path.Trim('/').Split('/');
            string file = parts.Length == 6 && parts[0] == "feeds" && parts[1] == "list" && parts[4] == "public" && parts[5] == "values"
                ? Path.Combine(_folder, parts[2], parts[3] + ".json")
                : Path.Combine(_folder, request.Path.Trim('/'));
            return File.Exists(file) ? new LoopbackResponse(200, File.ReadAllText(file)) : new LoopbackResponse(404, "Not found");
        }
    }
}
