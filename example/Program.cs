// The host's part: does what the engine would. It starts the game server stand-in on loopback
// (replies from the folder given, else ./replies), points http_proxy at it, registers the scenes,
// loads the boot scene and runs frames until the main scene is entered. The log is printed as it
// goes.
using System;
using System.IO;
using Feeds;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string replies = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "replies");
        using (var loopback = new LoopbackHttpServer())
        {
            Environment.SetEnvironmentVariable("http_proxy", loopback.Url);
            Environment.SetEnvironmentVariable("no_proxy", null);
            var gameServer = new GameServer.GameServer("", replies);
            loopback.Serve("localhost", gameServer.Handle);

            GameScenes.Register();
            SceneManager.LoadScene(GameScenes.Boot);
            bool entered = EngineLoop.RunUntil(() => GameScenes.MainEntered, 3000, 1f / 30f);

            Console.WriteLine(entered ? "The main scene has been entered." : "The main scene was not entered.");
            return entered ? 0 : 1;
        }
    }
}
