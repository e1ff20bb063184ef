// The host's part: the objects the boot and main scenes would hold, registered with the engine
// stand-in. The persistent ones (the kernel and its boot tasks, the restart manager and its task
// lists, the loading screen, the web call engine and the downloader, the local notifications, the
// DI context) are made once and kept across scene loads; the main scene holds the video ad system
// with its provider.
using System;
using DoozyUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zaltanix.Core.Game;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Installers;
using zaltanix.corebase;
using zaltanix.coreserver.downloader;
using zaltanix.coreserver.engine;
using zaltanix.kernel;
using zaltanix.localpushnotification;
using zaltanix.taskmanager;
using zaltanix.ui;
using zaltanix.video;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Each scene is built in code: Register pairs the names Boot and Main with builder methods, and
/// those builders create the GameObjects, components and task lists the scene needs.
/// </summary>
public static class GameScenes
{
    public const string Boot = "Boot";
    public const string Main = "Main";

    public static void Register()
    {
        SceneManager.RegisterScene(Boot, BuildBoot);
        SceneManager.RegisterScene(Main, BuildMain);
    }

    /// <summary>True once the main scene is loaded and its controller has entered.</summary>
    public static bool MainEntered
    {
        get
        {
            // Program's loop polls this each frame. It holds only when a Kernel exists, its
            // current scene is Main, no main scene change is still under way, and the object
            // BuildMain names MainSceneController has finished its enter tasks.
            Kernel kernel = Object.FindObjectOfType<Kernel>();
            GameObject main = GameObject.Find("MainSceneController");
            return kernel != null && kernel.currentScene != null && kernel.currentScene.sceneName == Main && !kernel.changingMainScene &&
                   main != null && main.GetComponent<SceneController>().enterTasks.bootCompleted;
        }
    }

    private static void BuildBoot()
    {
        // The SceneContext made at the end of BuildPersistent is kept across loads, so finding one
        // marks that the persistent objects already exist. A later load of Boot then skips making
        // a second kernel, restart manager and context.
        if (Object.FindObjectOfType<SceneContext>() == null)
        {
            BuildPersistent();
        }

        var controller = new GameObject("BootSceneController").AddComponent<SceneController>();
        // The boot controller has one enter task, a TaskEnterScene whose sceneName the setup
        // action sets to Main before the list is assigned.
        controller.enterTasks = Tasks(controller.gameObject, Task<TaskEnterScene>(controller.gameObject, t => t.sceneName = Main));
    }

    private static void BuildMain()
    {
        var videoObject = new GameObject("VideoAdSystem");
        var videoAds = videoObject.AddComponent<VideoAdSystem>();
        // The provider sits on the same object as the system. The installer resolves VideoAdSystem
        // from the hierarchy, so this is the object it finds once Main is built.
        videoAds.adProviders = new VideoAdProvider[] { videoObject.AddComponent<IronSourceVideoProvider>() };

        var controller = new GameObject("MainSceneController").AddComponent<SceneController>();
        // MainEntered reads this manager's bootCompleted by finding the object named
        // MainSceneController, so the name and the manager must stay together. The ad tasks are
        // listed init first, then preload.
        controller.enterTasks = Tasks(controller.gameObject, Task<TaskEnableInactivityCheck>(controller.gameObject),
            Task<TaskEnableBuildingsEvents>(controller.gameObject), Task<TaskInitVideoAds>(controller.gameObject),
            Task<TaskPreloadVideoAd>(controller.gameObject));

        var menu = new GameObject("MainMenu");
        menu.AddComponent<UIElement>();
        menu.AddComponent<BasicMenu>();
    }

    private static void BuildPersistent()
    {
        var kernelObject = new GameObject("Kernel");
        var kernel = kernelObject.AddComponent<Kernel>();
        kernel.tasks = Tasks(kernelObject, Task<TaskInitControllers>(kernelObject), Task<TaskInitLocale>(kernelObject), Task<TaskLoginOrRegister>(kernelObject));

        var restartObject = new GameObject("RestartManager");
        var restart = restartObject.AddComponent<RestartManager>();
        restart.restartTasks = Tasks(restartObject, Task<TaskStopWebCallEngine>(restartObject), Task<TaskStopKernel>(restartObject),
            Task<TaskEnterInitialScene>(restartObject), Task<TaskStartKernel>(restartObject));
        // This manager sits on its own InactivityTasks object, while its TaskRestart component is
        // added to RestartManager's object. The holder reaches the kept objects below through
        // inactivityTasks.gameObject.
        restart.inactivityTasks = Tasks(new GameObject("InactivityTasks"), Task<TaskRestart>(restartObject));

        var loadingObject = new GameObject("LoadingScreen");
        var element = loadingObject.AddComponent<UIElement>();
        // The loading screen begins hidden, and its element's in-animation start and finish and
        // its out-animation start call into the LoadingScreen component.
        element.startHidden = true;
        var loadingScreen = loadingObject.AddComponent<LoadingScreen>();
        element.OnInAnimationsStart = loadingScreen.OnInAnimationStart;
        element.OnInAnimationsFinish = loadingScreen.OnInAnimationFinish;
        element.OnOutAnimationsStart = loadingScreen.OnOutAnimationStart;

        var engineObject = new GameObject("WebCallJsonEngine");
        engineObject.AddComponent<WebCallJsonEngine>();
        engineObject.AddComponent<GenericDownloader>();

        var pushObject = new GameObject("LocalPushNotificationApi");
        var push = pushObject.AddComponent<LocalPushNotificationApi>();
        // There is one reminder of each kind: a play reminder after one day without playing, and a
        // wake-up notification one day after register at hour 19. Titles and tickers are given as
        // keys.
        push.playNotifications = new[]
        {
            new LocalPushNotificationApi.PlayNotification { daysWithoutPlaying = 1, titleKey = "PLAY_REMINDER_TITLE", tickerKey = "PLAY_REMINDER_TICKER", trackingType = "play_1" },
        };
        push.wakeUpNotifications = new[]
        {
            new LocalPushNotificationApi.WakeUpNotification { daysFromRegister = 1, hour = 19, titleKey = "WAKEUP_TITLE", tickerKey = "WAKEUP_TICKER", trackingType = "wakeup_1" },
        };

        // The context comes after the kernel, restart manager, web call engine, downloader and
        // push API, which DIGameInstaller binds from the hierarchy.
        GameObject contextObject = NewContext().gameObject;

        // Seven objects are kept across scene loads; the boot controller and the objects BuildMain
        // makes are not among them.
        foreach (GameObject persistent in new[] { kernelObject, restartObject, restart.inactivityTasks.gameObject, loadingObject, engineObject, pushObject, contextObject })
        {
            Object.DontDestroyOnLoad(persistent);
        }
    }

    /// <summary>The DI context holding the project's installers.</summary>
    public static SceneContext NewContext()
    {
        var contextObject = new GameObject("SceneContext");
        var context = contextObject.AddComponent<SceneContext>();
        // DebugSettings is loaded from Resources as a ScriptableObject installer, and the three
        // MonoInstallers are components on the context's own object.
        context.ScriptableObjectInstallers.Add(Resources.Load<DebugSettings>("DebugSettings"));
        context.Installers.Add(contextObject.AddComponent<DIGameInstaller>());
        context.Installers.Add(contextObject.AddComponent<DIFactoriesInstaller>());
        context.Installers.Add(contextObject.AddComponent<DIWarehousesInstaller>());
        return context;
    }

    private static TaskManager Tasks(GameObject holder, params Task[] tasks)
    {
        // The manager goes on holder, but the tasks it runs may sit on another object, as with the
        // inactivity list.
        var manager = holder.AddComponent<TaskManager>();
        manager.tasks = tasks;
        return manager;
    }

    private static T Task<T>(GameObject holder, Action<T> setUp = null) where T : Task
    {
        T task = holder.AddComponent<T>();
        // The optional setUp runs right after the component is added and before the task is placed
        // in a list, as Boot does to set sceneName.
        setUp?.Invoke(task);
        return task;
    }
}
