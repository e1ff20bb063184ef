using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Model;
using Zenject;

namespace zaltanix.corebase
{
    /// <summary>
    /// Keeps the warehouses in step with the local player's data: each item, inventory, chest and
    /// building and the player's character is registered, or moved onto the data that arrived for it. The
    /// clan system registers the new clans; those already registered are moved onto their new data.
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
                _chests.Register(chest.id, new ChestModel(chest, _gameData.GetChest(chest.templateId)));
            }

            foreach (BuildingDynamicModel building in player.buildings.Values)
            {
                Building registered = _buildings.Find(building.id);
                if (registered == null || registered.Data != building)
                {
                    _buildings.Register(building.id, new Building(building, _gameData.GetBuilding(building.templateId)));
                }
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

            if (!string.IsNullOrEmpty(player.id_user))
            {
                player.character.id = "MAIN_PLAYER-" + player.id_user;
                Character character = _characters.Find(player.character.id);
                if (character == null || character.Data != player.character)
                {
                    _characters.Register(player.character.id, new Character(player.character));
                }
            }
        }
    }
}
