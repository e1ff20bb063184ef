using System.Collections.Generic;
using UnityEngine;
using zaltanix.coreserver.engine;
using Zenject;

/// <summary>
/// Builds the program's DI context as the start does: the scene's objects (the web call engine, a
/// SceneContext holding the project's installers) on a fresh engine, with the game server stand-in
/// answering on loopback.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Log = new List<string>();

    public static GameServer.GameServer Server { get; private set; }

    static TestGame()
    {
        Application.logMessageReceived += (text, stack, type) => Log.Add(text);
    }

    public static DiContainer Start(System.Action beforeRun = null)
    {
        EngineLoop.Reset();
        Log.Clear();
        Server = new GameServer.GameServer();
        Loopback.Server.Serve("*", null);
        Loopback.Server.Serve("localhost", Server.Handle);

        UnityEngine.Purchasing.StoreStandIn.Reset();
        new GameObject("WebCallJsonEngine").AddComponent<WebCallJsonEngine>().gameObject.AddComponent<zaltanix.coreserver.downloader.GenericDownloader>();
        new GameObject("RestartManager").AddComponent<zaltanix.kernel.RestartManager>();
        SceneContext context = GameScenes.NewContext();
        beforeRun?.Invoke();
        context.Run();
        return context.Container;
    }

    /// <summary>
    /// Starts the program as the example does: its scenes registered, the boot scene loaded, and
    /// the game server stand-in answering with the example's replies.
    /// </summary>
    public static DiContainer Boot()
    {
        EngineLoop.Reset();
        UnityEngine.Purchasing.StoreStandIn.Reset();
        IronSource.ResetStandIn();
        Log.Clear();
        Server = new GameServer.GameServer("", System.IO.Path.Combine(System.AppContext.BaseDirectory, "replies"));
        Loopback.Server.Serve("*", null);
        Loopback.Server.Serve("localhost", Server.Handle);
        GameScenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameScenes.Boot);
        return Object.FindObjectOfType<SceneContext>().Container;
    }

    /// <summary>A task list holding one new task (kept across scene loads), injected as a scene's objects are, and started.</summary>
    public static zaltanix.taskmanager.TaskManager RunTask<T>(DiContainer container, System.Action<T> setUp = null) where T : zaltanix.taskmanager.Task
    {
        var go = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        T task = go.AddComponent<T>();
        setUp?.Invoke(task);
        var manager = go.AddComponent<zaltanix.taskmanager.TaskManager>();
        manager.tasks = new zaltanix.taskmanager.Task[] { task };
        container.InjectGameObject(go);
        manager.StartTasks();
        return manager;
    }

    /// <summary>Runs frames until the condition holds (a few seconds at most).</summary>
    public static bool Until(System.Func<bool> condition) => EngineLoop.RunUntil(condition, 3000);
}
