using Zaltanix.Core.Analytics;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.coreserver.controllers;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Binds the program's systems, models, settings and calls, beside the warehouse, factory and
    /// debug settings installers.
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
        }
    }
}
