using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.downloader;
using zaltanix.coreserver.engine;
using zaltanix.json;
using zaltanix.security;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Binds the program's systems, models, settings and calls, beside the warehouse, factory and
    /// debug settings installers. Settings assets are loaded from Resources.
    /// </summary>
    public class DIGameInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<DiContainer>().WithId("MainContainer").FromInstance(Container);

            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            Container.Bind<IMessageBusGlobalSubscriber>().To<MessageBusGlobalSubscriber>().AsSingle();
            Container.Bind<ServerTimeController>().AsSingle();
            Container.Bind<IAnalyticsProvider>().To<LogAnalyticsProvider>().AsSingle();

            Container.BindInstance(Resources.Load<CoreServerSettings>("CoreServerSettings"));
            Container.Bind<IWebCallEngine>().To<WebCallJsonEngine>().FromComponentInHierarchy();
            Container.Bind<IWebCallScheduler>().To<WebCallDefaultScheduler>().AsSingle();
            Container.Bind<ISecuritySigner>().To<CallSecuritySigner>().AsSingle();
            Container.Bind<IJsonSystem>().To<JsonSystem>().AsSingle();
            Container.Bind<CallFactory>().AsSingle();
            Container.Bind<IGenericDownloader>().To<GenericDownloader>().AsSingle();
        }
    }
}
