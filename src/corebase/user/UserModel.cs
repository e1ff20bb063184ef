/*
 * Holds the local player's data as the server sends it. Populate fills the public fields from a
 * reply's json through the json system, then hands the whole model to PlayerModels so the
 * warehouses catch up with the new data. The getters look up the dictionaries by id and give null
 * for a missing or null id. The Set and Remove methods change only the dictionaries, so the
 * warehouses see those changes at the next Populate.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;
using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.json;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Frameworks.Clans.Model;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The local player: the data the server sends for the user, refreshed by each reply that
    /// carries it.
    /// </summary>
    public class UserModel : IGameDynamicModel, IClansContainer
    {
        [Inject] private IJsonSystem _json = null;
        [Inject] private PlayerModels _models = null;

        /// <summary>
        /// Starts empty, and PlayerModels registers the main character only once this is non-empty.
        /// </summary>
        public string id_user = "";
        public string clanId = "";
        public int clanLeaveDate;
        public int clanExpelDate;
        public bool isTutorialRunning;
        public int funnel = -1;
        public int first_session;
        /// <summary>
        /// A resource missing here reads as 0 through UserController, which adds the entry the
        /// first time the resource changes.
        /// </summary>
        public Dictionary<string, ReactiveProperty<int>> resources = new Dictionary<string, ReactiveProperty<int>>();
        public CharacterDynamicModel character = new CharacterDynamicModel();
        public Dictionary<string, ItemDynamicModel> items = new Dictionary<string, ItemDynamicModel>();
        public Dictionary<string, InventoryDynamicModel> inventories = new Dictionary<string, InventoryDynamicModel>();

        /// <summary>
        /// The player's chests by their index, and the free chests by their id.
        /// </summary>
        public Dictionary<string, ChestDynamicModel> chests = new Dictionary<string, ChestDynamicModel>();
        public Dictionary<string, ChestDynamicModel> freeChests = new Dictionary<string, ChestDynamicModel>();
        public Dictionary<string, ClanDynamicModel> clans = new Dictionary<string, ClanDynamicModel>();
        public Dictionary<string, SaleDynamicModel> sales = new Dictionary<string, SaleDynamicModel>();
        public Dictionary<string, BuildingDynamicModel> buildings = new Dictionary<string, BuildingDynamicModel>();

        [JsonIgnore]
        public string Id
        {
            get { return id_user; }
        }

        /// <summary>
        /// Takes the reply's player data, then registers the models built over it.
        /// </summary>
        public void Populate(string json)
        {
            // Refresh reads the fields this call has just filled, so it has to come second;
            // otherwise models would be registered over the previous data.
            _json.PopulateObject(json, this);
            _models.Refresh(this);
        }

        public ItemDynamicModel GetItem(string id)
        {
            return Find(items, id);
        }

        /// <summary>
        /// Only the dictionary changes here; the warehouse's Item keeps the old data until the next
        /// Refresh, which re-inits it because the data no longer matches.
        /// </summary>
        public void SetItem(string id, ItemDynamicModel data)
        {
            items[id] = data;
        }

        public InventoryDynamicModel GetInventory(string id)
        {
            return Find(inventories, id);
        }

        public ChestDynamicModel GetFreeChest(string id)
        {
            return Find(freeChests, id);
        }

        public void RemoveFreeChest(string index)
        {
            // Removing an absent index does nothing.
            freeChests.Remove(index);
        }

        public void RemovePlayerChest(string index)
        {
            chests.Remove(index);
        }

        [JsonIgnore]
        public IEnumerable<string> Clans
        {
            get { return clans.Keys; }
        }

        public ClanDynamicModel GetClan(string id)
        {
            return Find(clans, id);
        }

        [JsonIgnore]
        public IEnumerable<string> Sales
        {
            get { return sales.Keys; }
        }

        public SaleDynamicModel GetSale(string id)
        {
            return Find(sales, id);
        }

        public void RemoveSale(string id)
        {
            sales.Remove(id);
        }

        private static T Find<T>(Dictionary<string, T> models, string id) where T : class
        {
            T model;
            // The null check has to come first because Dictionary.TryGetValue throws on a null
            // key; with it, a null id gives null, just like an unknown one.
            return id != null && models.TryGetValue(id, out model) ? model : null;
        }
    }
}
