/*
 * The constructor deserializes the text asset once into a private holder. Each template lookup
 * scans one array by id and returns null when nothing matches. Only LocalUserId touches device
 * storage, and it goes to PlayerPrefs on every get and set.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using zaltanix.chests;
using zaltanix.inapp;
using UnityEngine;

namespace zaltanix.corebase
{
    /// <summary>
    /// Reads the game data file shipped in Resources (GameData.json); the local user id is kept in
    /// the device's prefs.
    /// </summary>
    public class GameStaticModel : IGameStaticModel
    {
        private const string KEY_LOCAL_USER_ID = "LOCAL_USER_ID";

        /// <summary>
        /// Arrays the JSON omits keep these empty defaults, so lookups on them find nothing instead
        /// of failing on null.
        /// </summary>
        private class GameData
        {
            public ConfigurationStaticModel configuration = new ConfigurationStaticModel();
            public ItemStaticModel[] items = new ItemStaticModel[0];
            public ChestStaticModel[] chests = new ChestStaticModel[0];
            public InAppStaticModel[] inapps = new InAppStaticModel[0];
            public zaltanix.buildings.BuildingStaticModel[] buildings = new zaltanix.buildings.BuildingStaticModel[0];
        }

        private readonly GameData _data;

        public GameStaticModel()
        {
            // Resources.Load returns null when no asset named GameData is found, and reading .text
            // then throws.
            _data = JsonConvert.DeserializeObject<GameData>(Resources.Load<TextAsset>("GameData").text);
        }

        public string LocalUserId
        {
            // Each read goes to PlayerPrefs rather than a cached copy. The result is an empty
            // string until a value is set.
            get { return PlayerPrefs.GetString(KEY_LOCAL_USER_ID, ""); }
            set { PlayerPrefs.SetString(KEY_LOCAL_USER_ID, value); }
        }

        public ConfigurationStaticModel GetConfiguration()
        {
            return _data.configuration;
        }

        public ItemStaticModel GetItem(string templateId)
        {
            // Array.Find returns the first match, so with duplicate ids the earlier entry wins.
            return System.Array.Find(_data.items, item => item.id == templateId);
        }

        public ChestStaticModel GetChest(string templateId)
        {
            return System.Array.Find(_data.chests, chest => chest.id == templateId);
        }

        public IEnumerable<InAppStaticModel> GetInApps()
        {
            return _data.inapps;
        }

        public InAppStaticModel GetInApp(string id)
        {
            return System.Array.Find(_data.inapps, inApp => inApp.id == id);
        }

        public zaltanix.buildings.BuildingStaticModel GetBuilding(string templateId)
        {
            return System.Array.Find(_data.buildings, building => building.id == templateId);
        }
    }
}
