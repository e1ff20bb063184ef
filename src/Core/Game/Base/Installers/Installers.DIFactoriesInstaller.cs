/*
 * Registers the Zenject bindings for the incremental-sale factory, the incremental-sale model and
 * the quest-group factory.
 */
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Binds the model factories and what they create.
    /// </summary>
    public class DIFactoriesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IncrementalSaleFactory>().AsSingle();
            // Transient, so every resolve of IIncrementalSale, including those made through
            // IncrementalSaleFactory, yields a new IncrementalSale.
            Container.Bind<IIncrementalSale>().To<IncrementalSale>().AsTransient();
            Container.Bind<QuestGroup.Factory>().AsSingle();
        }
    }
}
