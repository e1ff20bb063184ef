namespace zaltanix.corebase
{
    /// <summary>
    /// The game's static data, and the user id this device keeps.
    /// </summary>
    public interface IGameStaticModel
    {
        /// <summary>
        /// Empty until a registration gives this device a user id.
        /// </summary>
        string LocalUserId { get; set; }

        ConfigurationStaticModel GetConfiguration();

        /// <summary>
        /// The item template; null for an unknown id.
        /// </summary>
        ItemStaticModel GetItem(string templateId);

        /// <summary>
        /// The chest template; null for an unknown id.
        /// </summary>
        zaltanix.chests.ChestStaticModel GetChest(string templateId);

        System.Collections.Generic.IEnumerable<zaltanix.inapp.InAppStaticModel> GetInApps();

        /// <summary>
        /// The in-app of that id; null for an unknown id.
        /// </summary>
        zaltanix.inapp.InAppStaticModel GetInApp(string id);

        /// <summary>
        /// The building template; null for an unknown id.
        /// </summary>
        zaltanix.buildings.BuildingStaticModel GetBuilding(string templateId);
    }

    /// <summary>
    /// The game's configuration values.
    /// </summary>
    public class ConfigurationStaticModel
    {
        public bool video_ads_enabled;
        public int max_daily_video_ads;
        public string[] video_ad_providers_order = new string[0];

        public string clan_creation_resource;
        public int clan_creation_resource_amount;
        public int clan_creation_min_level;
        public int clan_join_min_hours;
        public int clan_expel_min_hours;

        public string premium_resource;

        /// <summary>
        /// Premium given for one unit of each resource ("time" in seconds).
        /// </summary>
        public System.Collections.Generic.Dictionary<string, float> premium_conversion = new System.Collections.Generic.Dictionary<string, float>();
    }
}
