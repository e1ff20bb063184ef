using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Feeds;

/// <summary>
/// One loopback server per test run, reached through http_proxy as the runs reach it; tests give
/// it sites. Also writes spreadsheet feeds for the feed stand-in.
/// </summary>
public static class Loopback
{
    private static LoopbackHttpServer _server;

    public static LoopbackHttpServer Server
    {
        get
        {
            if (_server == null)
            {
                _server = new LoopbackHttpServer();
                Environment.SetEnvironmentVariable("http_proxy", _server.Url);
                Environment.SetEnvironmentVariable("no_proxy", null);
            }
            return _server;
        }
    }

    /// <summary>A new folder served as the feed host; returns its path.</summary>
    public static string ServeFeeds()
    {
        string folder = Path.Combine(Path.GetTempPath(), "feeds-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var feeds = new FeedServer(folder);
        Server.Serve("*", feeds.Handle);
        return folder;
    }

    /// <summary>Writes a sheet in the feed's format: each row's columns as gsx$name: {$t: text}.</summary>
    public static void WriteSheet(string folder, string sheetId, int sheet, params Dictionary<string, string>[] rows)
    {
        var entries = rows.Select(row => "{" + string.Join(",", row.Select(c => "\"gsx$" + c.Key + "\":{\"$t\":\"" + c.Value + "\"}")) + "}");
        Directory.CreateDirectory(Path.Combine(folder, sheetId));
        File.WriteAllText(Path.Combine(folder, sheetId, sheet + ".json"), "{\"feed\":{\"entry\":[" + string.Join(",", entries) + "]}}");
    }
}
