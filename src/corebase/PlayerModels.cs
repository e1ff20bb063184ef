using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Model;
using Zenject;

namespace zaltanix.corebase
{
    /// <summary>
    /// Keeps the warehouses in step with the local player's data: each item, inventory, chest and
    /// building and the player's character is registered, or moved onto the data that arrived for it. The
    /// clan system registers the new clans; those already registered are moved onto their new data. The
    /// sales system rebuilds the sales warehouse.
    /// </summary>
    public class PlayerModels
    {
        [Inject] private DiContainer _container = null;
        [Inject] private IGameStaticModel _gameData = null;
        [Inject] private IWarehouse<Item> _items = null;
        [Inject] private IWarehouse<Inventory> _inventories = null;
        [Inject] private IWarehouse<Character> _characters = null;
        [Inject] private IWarehouse<ChestModel> _chests = null;
        [Inject] private IWarehouse<Building> _buildings = null;
        [Inject] private IWarehouse<IClan> _clans = null;

        public void Refresh(UserModel player)
        {
            foreach (var pair in player.items)
            {
                ItemDynamicModel data = pair.Value;
                data.stats_modified = data.stats_modified ?? new string[0];
                data.stats_modified_values = data.stats_modified_values ?? new string[0];
                Item item = _items.Find(pair.Key);
                if (item == null)
                {
                    item = _container.Resolve<Item>();
                    _items.Register(pair.Key, item);
                }

                if (item.Data != data)
                {
                    item.Init(_gameData.GetItem(data.templateId), data);
                }
            }

            foreach (var pair in player.inventories)
            {
                Inventory inventory = _inventories.Find(pair.Key);
                if (inventory == null)
                {
                    _inventories.Register(pair.Key, _container.Instantiate<Inventory>(pair.Value));
                }
                else
                {
                    inventory.Init(pair.Value);
                }
            }

            foreach (ChestDynamicModel chest in player.chests.Values)
            {
                RegisterOver(_chests, chest.id, chest, model => model.data, () => new ChestModel(chest, _gameData.GetChest(chest.templateId)));
            }

            foreach (BuildingDynamicModel building in player.buildings.Values)
            {
                RegisterOver(_buildings, building.id, building, model => model.Data, () => new Building(building, _gameData.GetBuilding(building.templateId)));
            }

            foreach (var pair in player.clans)
            {
                IClan clan = _clans.Find(pair.Key);
                if (clan != null)
                {
                    clan.AssociateWith(pair.Value);
                }
            }

            _container.Resolve<IClanSystem>().RefreshWarehouses();
            _container.Resolve<ISalesSystem>().RefreshWarehouses();

            if (!string.IsNullOrEmpty(player.id_user))
            {
                player.character.id = "MAIN_PLAYER-" + player.id_user;
                RegisterOver(_characters, player.character.id, player.character, model => model.Data, () => new Character(player.character));
            }
        }

        /// <summary>
        /// Registers a new model under the id unless the one registered is already over that data.
        /// </summary>
        private static void RegisterOver<T>(IWarehouse<T> warehouse, string id, object data, System.Func<T, object> dataOf, System.Func<T> create) where T : class
        {
            T registered = warehouse.Find(id);
            if (registered == null || dataOf(registered) != data)
            {
                warehouse.Register(id, create());
            }
        }
    }
}
