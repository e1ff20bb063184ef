using System;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.resources
{
    /// <summary>
    /// The premium resource and conversions into it, from the game's configuration; amounts are
    /// the local player's.
    /// </summary>
    public class ResourcesWarehouse
    {
        [Inject] private IGameStaticModel _gameData = null;
        [Inject] private UserController _user = null;

        public string GetPremiumId()
        {
            return _gameData.GetConfiguration().premium_resource;
        }

        public int GetPremium()
        {
            return _user.GetResourceAmount(GetPremiumId());
        }

        /// <summary>
        /// The premium that amount of the resource is worth, rounded up; 0 for a resource with no
        /// rate.
        /// </summary>
        public int CalculateConversionToPremium(string resource, int amount)
        {
            float rate;
            _gameData.GetConfiguration().premium_conversion.TryGetValue(resource, out rate);
            return (int)Math.Ceiling(amount * rate);
        }
    }
}
