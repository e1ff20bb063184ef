using UniRx;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The local player's id and resources.
    /// </summary>
    public class UserController
    {
        [Inject(Id = "localplayer")] private UserModel _player = null;

        public string GetIdUser()
        {
            return _player.id_user;
        }

        /// <summary>
        /// 0 for a resource the player has never had.
        /// </summary>
        public int GetResourceAmount(string resource)
        {
            ReactiveProperty<int> amount;
            return _player.resources.TryGetValue(resource, out amount) ? amount.Value : 0;
        }

        /// <summary>
        /// A negative delta spends; nothing checks that the amount stays above zero.
        /// </summary>
        public void AddResourceAmount(string resource, int delta)
        {
            ReactiveProperty<int> amount;
            if (!_player.resources.TryGetValue(resource, out amount))
            {
                amount = new ReactiveProperty<int>();
                _player.resources[resource] = amount;
            }

            amount.Value += delta;
        }
    }
}
