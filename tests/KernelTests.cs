/*
 * Drives the kernel through a simulated engine loop. The tests cover booting into the main scene,
 * switching scenes behind a loading screen, restarts after sync errors or long pauses, inactivity
 * timeouts and the kernel tasks. Most tests start with BootToMain and then resolve services from
 * the Zenject container it returns. Time moves only through TestGame.Until and EngineLoop.Frame,
 * and pauses only through EngineLoop.SendApplicationPause, so the order of these calls decides
 * what the kernel sees. The last test runs the example program as a separate process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.Events;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.downloader;
using zaltanix.kernel;
using zaltanix.taskmanager;
using zaltanix.video;
using Zenject;
using Object = UnityEngine.Object;

public class KernelTests
{
    /// <summary>
    /// Boots the test game and advances frames until the main scene has been entered. If the scene
    /// is never reached, the Until call returns false and the test fails here.
    /// </summary>
    private static DiContainer BootToMain()
    {
        DiContainer container = TestGame.Boot();
        Assert.True(TestGame.Until(() => GameScenes.MainEntered));
        return container;
    }

    /// <summary>
    /// Objects marked DontDestroyOnLoad survive scene changes. The later check that no UI element
    /// is visible therefore shows that the kernel hid them, not that they were destroyed along with
    /// a scene.
    /// </summary>
    private static GameObject Persistent(string name)
    {
        var go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>A third scene, "Map", whose controller waits a little on entering.</summary>
    private static void AddMapScene(KernelSettings settings)
    {
        // The controller's GameObject name matches the sceneControllerName given to Map below. Its
        // 0.1 s enter wait spreads entering Map over several frames, which lets the loading
        // progress be sampled along the way.
        SceneManager.RegisterScene("Map", () =>
        {
            var controller = new GameObject("MapSceneController").AddComponent<SceneController>();
            var wait = controller.gameObject.AddComponent<TaskWait>();
            wait.secondsToWait = 0.1f;
            controller.enterTasks = controller.gameObject.AddComponent<TaskManager>();
            controller.enterTasks.tasks = new Task[] { wait };
        });
        SceneManager.RegisterScene("Overlay", () => new GameObject("OverlayObject"));
        // Ids 2 and 3 follow Boot (0) and Main (1), which are already in the settings. Map loads
        // asynchronously through its controller, while Overlay is added synchronously and has no
        // controller.
        settings.scenes = settings.scenes.Concat(new[]
        {
            new SceneModel { sceneName = "Map", id = 2, loadType = SceneModel.LOAD_TYPE.ASYNC, sceneControllerName = "MapSceneController" },
            new SceneModel { sceneName = "Overlay", id = 3, loadType = SceneModel.LOAD_TYPE.ADDITIVE_SYNC, sceneControllerName = "" },
        }).ToArray();
    }

    [Fact]
    public void TheKernelBootsLogsInAndEntersTheMainScene()
    {
        DiContainer container = TestGame.Boot();
        var kernel = container.Resolve<Kernel>();
        Assert.Equal("Boot", kernel.currentScene.sceneName);
        // Right after Boot returns, the kernel is still in the Boot scene and its tasks are
        // unfinished. Both change only as frames advance.
        Assert.False(kernel.tasks.bootCompleted);

        Assert.True(TestGame.Until(() => GameScenes.MainEntered));
        Assert.True(kernel.tasks.bootCompleted);
        // With no stored user, boot sends a geo lookup and then a register call, in that order.
        Assert.Equal(new[] { "user/geoip", "user/register" }, TestGame.Server.Received.Select(c => c.Command));
        Assert.Equal("EXAMPLE-USER", container.Resolve<IGameStaticModel>().LocalUserId);
        Assert.False(SceneManager.GetSceneByName("Boot").isLoaded);
        Assert.False(container.Resolve<RestartManager>().isInactivityCheckDisabled);

        // A second Kernel removes itself once it is injected. Unity's overloaded == reports a
        // destroyed object as null, which is what the next assertion relies on.
        var second = new GameObject("Kernel").AddComponent<Kernel>();
        container.InjectGameObject(second.gameObject);
        Assert.True(second == null);
        Assert.Contains("Duplicated Kernel instance removed.", TestGame.Log);
    }

    [Fact]
    public void EnteringASceneShowsTheLoadingScreenAndSwapsControllers()
    {
        DiContainer container = BootToMain();
        var kernel = container.Resolve<Kernel>();
        AddMapScene(kernel.settings);
        var mainController = GameObject.Find("MainSceneController").GetComponent<SceneController>();
        var exitWait = mainController.gameObject.AddComponent<TaskWait>();
        mainController.exitTasks = mainController.gameObject.AddComponent<TaskManager>();
        mainController.exitTasks.tasks = new Task[] { exitWait };
        Persistent("MessagePopup").AddComponent<UIElement>();
        Persistent("Hud").AddComponent<UIElement>();
        LoadingScreen loading = kernel.settings.defaultLoadingScreen;
        var progress = new List<float>();

        // Map loads asynchronously, so EnterScene returns before the switch completes. The loading
        // screen is visible at once, and a second EnterScene during the change is only logged and
        // ignored.
        kernel.EnterScene(2);
        Assert.True(loading.GetComponent<UIElement>().isVisible);
        kernel.EnterScene(1);
        Assert.Contains("EnterScene ignored, already changing scene", TestGame.Log);
        // Records the loading progress on every frame until changingMainScene clears, so the last
        // sample shows that progress finished at 1.
        Assert.True(TestGame.Until(() =>
        {
            progress.Add(loading.progress);
            return !kernel.changingMainScene;
        }));

        Assert.Equal("Map", kernel.currentScene.sceneName);
        Assert.Equal("Main", kernel.previousScene.sceneName);
        // The Main controller was destroyed with its scene, after its exit task had run.
        Assert.True(mainController == null);
        Assert.True(GameObject.Find("MapSceneController").GetComponent<SceneController>().enterTasks.bootCompleted);
        Assert.Equal(1f, progress.Last());
        Assert.Empty(UIManager.GetVisibleUIElementElementNames());

        kernel.RestartScene();
        Assert.True(TestGame.Until(() => GameScenes.MainEntered));

        // Overlay is additive: it loads alongside Main, and currentScene stays Main. An unknown id
        // such as 99 only writes a log line.
        kernel.EnterScene(3);
        Assert.True(TestGame.Until(() => SceneManager.GetSceneByName("Overlay").isLoaded));
        Assert.Equal("Main", kernel.currentScene.sceneName);
        kernel.EnterScene(99);
        Assert.Contains("The scene doesn't exist, id: 99", TestGame.Log);

        // A RestartScene issued while Map is still loading wins. The change ends on Main, and
        // enterMainSceneLocked is released afterwards.
        kernel.EnterScene(2);
        kernel.RestartScene();
        Assert.True(TestGame.Until(() => !kernel.changingMainScene));
        Assert.False(kernel.enterMainSceneLocked);
        Assert.Equal("Main", kernel.currentScene.sceneName);
    }

    [Fact]
    public void KernelSettingsFindScenesAndTheLoadingScreen()
    {
        DiContainer container = BootToMain();
        var settings = container.Resolve<KernelSettings>();
        Assert.Equal("Main", settings.GetSceneById(1).sceneName);
        Assert.Equal(0, settings.GetSceneByName("Boot").id);
        Assert.Null(settings.GetSceneByName("Nowhere"));
        Assert.Equal(1, settings.GetSceneIndexById(1));
        // An unknown id yields index 0, the same index as the first scene, Boot.
        Assert.Equal(0, settings.GetSceneIndexById(99));
        Assert.NotNull(settings.defaultLoadingScreen);
        // The loading screen is looked up by defaultLoadingScreenName on each read, so a name that
        // matches nothing makes the property null.
        settings.defaultLoadingScreenName = "Nothing";
        Assert.Null(settings.defaultLoadingScreen);
    }

    [Fact]
    public void EverySyncErrorRestartsTheGame()
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        var bus = container.Resolve<IMessageBusGlobalSubscriber>();
        // A SyncErrorEvent starts the restart tasks and disables the inactivity check straight
        // away. Because the user now exists, the restart ends with a user/login call rather than a
        // register call.
        bus.Notify(new SyncErrorEvent(3));
        Assert.True(restart.restartTasks.isRunning);
        Assert.True(restart.isInactivityCheckDisabled);
        Assert.True(TestGame.Until(() => restart.restartTasks.bootCompleted && GameScenes.MainEntered));
        Assert.Equal("user/login", TestGame.Server.Received.Last().Command);

        // A second error after a finished restart triggers another restart, which makes two login
        // calls in total.
        bus.Notify(new SyncErrorEvent(3));
        Assert.True(restart.restartTasks.isRunning);
        Assert.True(TestGame.Until(() => restart.restartTasks.bootCompleted && GameScenes.MainEntered));
        Assert.Equal(2, TestGame.Server.Received.Count(c => c.Command == "user/login"));
    }

    [Fact]
    public void TheDownloaderOutlivesARestart()
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        Assert.NotNull(container.Resolve<IGenericDownloader>());
        // The same container still resolves a working downloader after a restart. The download
        // below proves that it works.
        restart.Restart();
        Assert.True(TestGame.Until(() => restart.restartTasks.bootCompleted && GameScenes.MainEntered));

        // ServeFeeds makes the loopback proxy answer any host from a temp folder, so the example
        // URL returns the file written here.
        string feeds = Loopback.ServeFeeds();
        File.WriteAllText(Path.Combine(feeds, "hello.txt"), "hello");
        string text = null;
        container.Resolve<IGenericDownloader>().DownloadText("http://files.example/hello.txt", 1, 0, t => text = t, null);
        Assert.True(TestGame.Until(() => text != null));
        Assert.Equal("hello", text);
    }

    [Theory]
    [InlineData(120, true)]
    [InlineData(10, false)]
    public void ALongPauseByTheServerClockRestartsOnResume(int pausedSeconds, bool restarts)
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        var time = container.Resolve<ServerTimeController>();
        // Pausing drops HasFocus. The server clock is then moved forward while paused: a 120 s gap
        // restarts the game on resume, and a 10 s gap does not.
        EngineLoop.SendApplicationPause(true);
        Assert.False(restart.HasFocus);
        time.SetServerTimestamp(time.GetServerTimestamp() + pausedSeconds);
        EngineLoop.SendApplicationPause(false);
        Assert.True(restart.HasFocus);
        Assert.Equal(restarts, restart.restartTasks.isRunning);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AResumeIsTimedFromItsOwnPauseOnly(bool checkDisabledOnResume)
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        var time = container.Resolve<ServerTimeController>();
        // Whether or not the first resume was exempt from the minimized check, the 300 s clock
        // jump falls between the two pauses. The second pause lasts only 0.1 s, so no restart
        // follows.
        EngineLoop.SendApplicationPause(true);
        restart.isMinimizedCheckDisabled = checkDisabledOnResume;
        EngineLoop.SendApplicationPause(false);
        restart.isMinimizedCheckDisabled = false;
        time.SetServerTimestamp(time.GetServerTimestamp() + 300);
        container.Resolve<VideoAdSystem>().ShowVideo("shop");
        EngineLoop.SendApplicationPause(true);
        EngineLoop.Frame(0.1f);
        EngineLoop.SendApplicationPause(false);
        Assert.False(restart.restartTasks.isRunning);
    }

    [Fact]
    public void APauseWhileAVideoPlaysBelongsToTheVideo()
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        var time = container.Resolve<ServerTimeController>();
        // While a video is playing, a pause keeps HasFocus true, and even a 600 s jump causes no
        // restart. After the finished event, a pause drops focus as usual.
        container.Resolve<IMessageBus>().Notify(new VideoPlaybackStartedEvent(0, 0));
        EngineLoop.SendApplicationPause(true);
        Assert.True(restart.HasFocus);
        time.SetServerTimestamp(time.GetServerTimestamp() + 600);
        EngineLoop.SendApplicationPause(false);
        Assert.False(restart.restartTasks.isRunning);
        container.Resolve<IMessageBus>().Notify(new VideoPlaybackFinishedEvent(true, 1, 1));
        EngineLoop.SendApplicationPause(true);
        Assert.False(restart.HasFocus);
    }

    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    public void IdlingPastTheLimitRunsTheInactivityTasks(bool tutorial, bool disabled, bool runs)
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        container.ResolveId<UserModel>("localplayer").isTutorialRunning = tutorial;
        if (disabled) restart.isInactivityCheckDisabled = true;
        // Three 25 s frames give 75 s without input. The inactivity tasks run and log only when no
        // tutorial is running and the check is not disabled.
        for (int i = 0; i < 3; i++) EngineLoop.Frame(25f);
        Assert.Equal(runs, restart.inactivityTasks.bootCompleted);
        Assert.Equal(runs, TestGame.Log.Contains("#Kernel# Restarting due to inactivity timeout."));
    }

    [Fact]
    public void TouchesKeepTheGameFromIdling()
    {
        DiContainer container = BootToMain();
        var restart = container.Resolve<RestartManager>();
        // The button is pressed on every other 20 s frame, which keeps each idle gap to about 40
        // s, so the inactivity tasks never finish.
        for (int i = 0; i < 5; i++)
        {
            EngineLoop.Frame(20f);
            Input.SetMouseButton(0, i % 2 == 0);
        }
        Input.SetMouseButton(0, false);
        Assert.False(restart.inactivityTasks.bootCompleted);
    }

    [Fact]
    public void TheKernelTasksEnterScenesAndStopAndStartTheKernel()
    {
        DiContainer container = BootToMain();
        var kernel = container.Resolve<Kernel>();
        AddMapScene(kernel.settings);
        // TaskEnterScene goes by sceneName: sceneId 1 is Main's id, yet the kernel ends up in Map.
        // The task completes as soon as the change starts, so the test still has to wait for the
        // change to end.
        TaskManager enter = TestGame.RunTask<TaskEnterScene>(container, t => { t.sceneName = "Map"; t.sceneId = 1; });
        Assert.True(enter.bootCompleted);
        Assert.True(TestGame.Until(() => !kernel.changingMainScene));
        Assert.Equal("Map", kernel.currentScene.sceneName);

        // TaskEnterInitialScene returns to Boot over several frames and completes only once the
        // change has finished.
        TaskManager initial = TestGame.RunTask<TaskEnterInitialScene>(container);
        Assert.False(initial.bootCompleted);
        Assert.True(TestGame.Until(() => initial.bootCompleted));
        Assert.Equal("Boot", kernel.currentScene.sceneName);
        Assert.False(kernel.changingMainScene);

        bool heard = false;
        container.Resolve<IMessageBusGlobalSubscriber>().SubscribeToGlobalBus<LoginOkEvent>(e => heard = true);
        // TaskStartKernel leaves kernel.tasks unfinished, and TaskStopKernel stops them. A
        // subscriber added before the stop is not called by a later LoginOkEvent.
        TestGame.RunTask<TaskStartKernel>(container);
        Assert.False(kernel.tasks.bootCompleted);
        TestGame.RunTask<TaskStopKernel>(container);
        Assert.False(kernel.tasks.isRunning);
        container.Resolve<IMessageBusGlobalSubscriber>().Notify(new LoginOkEvent());
        Assert.False(heard);

        var restart = container.Resolve<RestartManager>();
        Assert.False(restart.restartTasks.bootCompleted);
        // TaskRestart drives a full restart back into Main. TaskEnableInactivityCheck clears the
        // disabled flag set just before it.
        TestGame.RunTask<TaskRestart>(container);
        Assert.True(TestGame.Until(() => restart.restartTasks.bootCompleted && GameScenes.MainEntered));
        restart.isInactivityCheckDisabled = true;
        TestGame.RunTask<TaskEnableInactivityCheck>(container);
        Assert.False(restart.isInactivityCheckDisabled);
    }

    [Fact]
    public void TheLoadingScreenCountsProgressFromEachShow()
    {
        DiContainer container = BootToMain();
        LoadingScreen loading = container.Resolve<KernelSettings>().defaultLoadingScreen;
        var element = loading.GetComponent<UIElement>();
        // Showing the element resets progress to 0, discarding the earlier 0.7. AddProgress
        // accumulates (0.25 + 0.25 = 0.5), and SetProgress overwrites the total.
        loading.SetProgress(0.7f);
        element.Show(false);
        Assert.Equal(0f, loading.progress);
        loading.AddProgress(0.25f);
        loading.AddProgress(0.25f);
        Assert.Equal(0.5f, loading.progress);
        loading.SetProgress(1f);
        Assert.Equal(1f, loading.progress);
        element.Hide(false);
    }

    [Fact]
    public void TheReadmeStartCommandRunsTheExampleToTheMainScene()
    {
        // Runs the built Example.dll with the dotnet host from the test output folder and reads
        // its whole stdout before waiting, so a full output pipe cannot stall the child process.
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // Removing http_proxy keeps the child process from inheriting the loopback proxy that this
        // process may have set.
        start.Environment.Remove("http_proxy");
        using (Process example = Process.Start(start))
        {
            string output = example.StandardOutput.ReadToEnd();
            Assert.True(example.WaitForExit(60000));
            Assert.Equal(0, example.ExitCode);
            Assert.Contains("The main scene has been entered.", output);
        }
    }
}
