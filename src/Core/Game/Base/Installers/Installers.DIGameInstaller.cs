/*
 * Fills the Zenject container for the game. Services, systems and factories are bound AsSingle, so
 * each resolves to one shared instance, while items, clans, sales and most server calls are
 * AsTransient and made new on each resolve. Components that GameScenes creates are bound
 * FromComponentInHierarchy, so they must exist in a loaded scene when first resolved. Settings
 * assets are loaded from Resources by name, and the authentication system is picked by the running
 * platform.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Funnel;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Frameworks.Clans.Calls;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Core.Game.Base.Events;
using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.call;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.inventoryService;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.downloader;
using zaltanix.coreserver.engine;
using zaltanix.json;
using zaltanix.inapp;
using zaltanix.kernel;
using zaltanix.localpushnotification;
using zaltanix.resources;
using zaltanix.security;
using zaltanix.ui;
using zaltanix.video;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Binds the program's systems, models, settings and calls, beside the warehouse, factory and
    /// debug settings installers (the warehouses of the models those do not cover are bound here).
    /// Settings assets are loaded from Resources.
    /// </summary>
    public class DIGameInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // The container is bound to itself under the id "MainContainer", so a class can inject
            // it with that id and resolve more types at run time.
            Container.Bind<DiContainer>().WithId("MainContainer").FromInstance(Container);

            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            Container.Bind<IMessageBusGlobalSubscriber>().To<MessageBusGlobalSubscriber>().AsSingle();
            Container.Bind<ServerTimeController>().AsSingle();
            Container.Bind<IAnalyticsProvider>().To<LogAnalyticsProvider>().AsSingle();

            Container.BindInstance(Resources.Load<CoreServerSettings>("CoreServerSettings"));
            // FromComponentInHierarchy takes the WebCallJsonEngine component already in the scene
            // rather than creating one; GameScenes puts it and the GenericDownloader on one kept
            // object.
            Container.Bind<IWebCallEngine>().To<WebCallJsonEngine>().FromComponentInHierarchy();
            Container.Bind<IWebCallScheduler>().To<WebCallDefaultScheduler>().AsSingle();
            Container.Bind<ISecuritySigner>().To<CallSecuritySigner>().AsSingle();
            Container.Bind<IJsonSystem>().To<JsonSystem>().AsSingle();
            Container.Bind<CallFactory>().AsSingle();
            Container.Bind<IGenericDownloader>().To<GenericDownloader>().FromComponentInHierarchy();

            // One UserModel is the local player, with and without its id.
            Container.Bind<UserModel>().AsSingle();
            Container.Bind<UserModel>().WithId("localplayer").AsSingle();
            Container.Bind<IGameDynamicModel>().WithId("localplayer").To<UserModel>().AsSingle();
            Container.Bind<UserController>().AsSingle();
            Container.Bind<IGameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.BindInstance(Resources.Load<GameSettings>("GameSettings"));
            Container.Bind<ICallUserController>().To<CallUserController>().AsSingle();
            Container.Bind<ICallGeoIp>().To<CallGeoIp>().AsSingle();

            Container.Bind<PlayerModels>().AsSingle();
            // With AsTransient, every injection or Create gives a new item, item model or item
            // call.
            Container.Bind<Item>().AsTransient();
            Container.Bind<ItemDynamicModel>().AsTransient();
            Container.Bind<ItemSystem>().AsSingle();
            Container.Bind<CallCraftItem>().AsTransient();
            Container.Bind<CallImproveItem>().AsTransient();
            Container.Bind<CallMove>().AsTransient();
            Container.Bind<CallSwap>().AsTransient();
            Container.Bind<CallRemove>().AsTransient();

            Container.Bind<IWarehouse<ChestModel>>().To<Warehouse<ChestModel>>().AsSingle();
            Container.Bind<ResourcesWarehouse>().AsSingle();
            Container.Bind<BuildingsController>().AsSingle();
            Container.Bind<BuildingSystem>().AsSingle();
            // Ticked from boot; TaskEnableBuildingsEvents initializes it once the player's data is there.
            Container.Bind<BuildingsEventsDispatcher>().AsSingle();
            // Both bindings are AsSingle on the same concrete type, so Zenject makes one
            // dispatcher: the one the task initializes is the one ticked.
            Container.Bind<ITickable>().To<BuildingsEventsDispatcher>().AsSingle();
            Container.Bind<ChestSystem>().AsSingle();

            // BindInterfacesAndSelfTo binds the class and every interface it implements to the
            // same single instance.
            Container.BindInterfacesAndSelfTo<ClanSystem>().AsSingle();
            Container.Bind<IWarehouse<IClan>>().To<Warehouse<IClan>>().AsSingle();
            Container.Bind<IClan>().To<Clan>().AsTransient();
            Container.Bind<ClanFactory>().AsSingle();
            // Each call factory is a single instance, while each Create from it builds a new call.
            Container.Bind<CallCreateClan.Factory>().AsSingle();
            Container.Bind<CallJoinClan.Factory>().AsSingle();
            Container.Bind<CallFindClan.Factory>().AsSingle();
            Container.Bind<CallFindClanSuggestions.Factory>().AsSingle();
            Container.Bind<CallGetClanInfo.Factory>().AsSingle();
            Container.Bind<CallKickPlayerFromClan.Factory>().AsSingle();
            Container.Bind<CallLeaveClan.Factory>().AsSingle();
            Container.Bind<CallUpdateClanDetails.Factory>().AsSingle();

            Container.BindInterfacesAndSelfTo<NativeInAppSystem>().AsSingle();
            Container.BindInterfacesAndSelfTo<InAppSystem>().AsSingle();
            Container.BindInterfacesAndSelfTo<InGameSystem>().AsSingle();
            Container.BindInterfacesAndSelfTo<SalesSystem>().AsSingle();
            Container.BindInstance(Resources.Load<AnalyticsSettings>("AnalyticsSettings"));
            Container.Bind<FunnelSystem>().AsSingle();
            Container.Bind<IWarehouse<ISale>>().To<Warehouse<ISale>>().AsSingle();
            Container.Bind<ISale>().To<Sale>().AsTransient();
            Container.Bind<SaleFactory>().AsSingle();
            Container.Bind<CallInApp>().AsTransient();
            Container.Bind<CallInGame>().AsTransient();
            Container.Bind<CallTestTid>().AsTransient();
            Container.Bind<CallTestTid.Factory>().AsSingle();
            Container.Bind<CallRefreshSales.Factory>().AsSingle();

            // The video system lives in the Main scene, not among the kept objects, so resolving
            // it needs Main to be loaded.
            Container.Bind<VideoAdSystem>().FromComponentInHierarchy();
            Container.BindInstance(Resources.Load<IronSourceSettings>("IronSourceSettings"));

            Container.Bind<LocalPushNotificationApi>().FromComponentInHierarchy();
            // The platform is read once, when bindings install. Android and iPhone players each
            // get their own system, and every other platform, the editor included, gets
            // EditorAuthenticationSystem.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    Container.Bind<IAuthenticationSystem>().To<AndroidAuthenticationSystem>().AsSingle();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    Container.Bind<IAuthenticationSystem>().To<IOsAuthenticationSystem>().AsSingle();
                    break;
                default:
                    Container.Bind<IAuthenticationSystem>().To<EditorAuthenticationSystem>().AsSingle();
                    break;
            }

            Container.BindInstance(Resources.Load<KernelSettings>("KernelSettings"));
            Container.BindInstance(Resources.Load<UISettings>("UISettings"));
            Container.Bind<MenuController>().AsSingle();
            // Inside the Zaltanix namespaces, a bare Kernel names the namespace Zaltanix.Kernel,
            // so the class is written out in full.
            Container.Bind<zaltanix.kernel.Kernel>().FromComponentInHierarchy();
            Container.Bind<RestartManager>().FromComponentInHierarchy();
        }
    }
}
