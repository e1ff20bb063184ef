using zaltanix.corebase.user;
using Zenject;

namespace Zaltanix.Core.Game.Funnel
{
    /// <summary>
    /// The funnel the local player was put in.
    /// </summary>
    public class FunnelSystem
    {
        [Inject(Id = "localplayer")] private UserModel _user = null;

        public string FunnelId
        {
            get { return _user.funnel.ToString(); }
        }
    }
}
