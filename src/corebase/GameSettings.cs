using UnityEngine;

namespace zaltanix.corebase
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Zaltanix/Game Settings")]
    public class GameSettings : ScriptableObject
    {
        public string APP_NAME;
        public Color32 NOTIFICATION_ICON_BACKGROUND_COLOR;

        /// <summary>
        /// Seconds a clan fetched from the server stays fresh in the cache.
        /// </summary>
        public int CLANS_CACHE_EXPIRATION_TIME = 300;
    }
}
