using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Binds nothing, so adding this installer registers no factories.
    /// </summary>
    public class DIFactoriesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
