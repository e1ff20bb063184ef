using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using zaltanix.corebase;
using zaltanix.inapp;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public interface ISale : IModel
    {
        /// <summary>
        /// The sale's in-app, found when its warehouse resolves references.
        /// </summary>
        InAppStaticModel InApp { get; }
        string InAppId { get; }
        void AssociateWith(SaleDynamicModel data);
    }

    /// <summary>
    /// A sale as the server sends it: its window in server seconds (both ends inclusive) and its
    /// in-app.
    /// </summary>
    public class SaleDynamicModel
    {
        public string id;
        public int start_time;
        public int end_time;
        public string inApp;
    }

    public class Sale : ISale, IReferencesResolvable
    {
        [Inject] private IGameStaticModel _gameData = null;

        public SaleDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public string InAppId
        {
            get { return Data.inApp; }
        }

        public InAppStaticModel InApp { get; private set; }

        public void AssociateWith(SaleDynamicModel data)
        {
            Data = data;
        }

        public void ResolveReferences()
        {
            InApp = _gameData.GetInApp(InAppId);
        }
    }

    public class SaleFactory : Factory<ISale>
    {
    }
}
