/*
 * Binds one shared warehouse per model type in Zenject. Every class that injects, for example,
 * IWarehouse<Building> receives the same Warehouse<Building> instance, which is how
 * BuildingsEventsDispatcher reads the buildings.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;
using zaltanix.core.model.character;
using zaltanix.buildings;
using zaltanix.corebase;


namespace Zaltanix.Core.Game.Base.Installers
{
    public class DIWarehousesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IWarehouse<Character>>().To<Warehouse<Character>>().AsSingle();
            Container.Bind<IWarehouse<Building>>().To<Warehouse<Building>>().AsSingle();
            Container.Bind<IWarehouse<Inventory>>().To<Warehouse<Inventory>>().AsSingle();
            Container.Bind<IWarehouse<Item>>().To<Warehouse<Item>>().AsSingle();
            Container.Bind<IWarehouse<Player>>().To<Warehouse<Player>>().AsSingle();
            // The qualified name Model.Progress.Progress is used because the class has the same
            // name as its namespace.
            Container.Bind<IWarehouse<Model.Progress.Progress>>().To<Warehouse<Model.Progress.Progress>>().AsSingle();
        }
    }
}
