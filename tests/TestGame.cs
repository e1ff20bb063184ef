using System.Collections.Generic;
using UnityEngine;
using Zaltanix.Core.Game.Base.Installers;
using Zenject;

/// <summary>
/// Builds the program's DI context as the start does: a SceneContext holding the project's
/// installers, run on a fresh engine.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Log = new List<string>();

    static TestGame()
    {
        Application.logMessageReceived += (text, stack, type) => Log.Add(text);
    }

    public static DiContainer Start()
    {
        EngineLoop.Reset();
        Log.Clear();
        var contextObject = new GameObject("SceneContext");
        var context = contextObject.AddComponent<SceneContext>();
        context.Installers.Add(contextObject.AddComponent<DIGameInstaller>());
        context.Run();
        return context.Container;
    }
}
