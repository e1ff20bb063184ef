using Newtonsoft.Json;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Sends a store purchase's receipt and store data; the reply carries the transaction id.
    /// </summary>
    public class CallInApp : CallBase
    {
        public string tid;

        public CallInApp()
        {
            command = "inapp/buy";
            key = "";
        }

        [JsonIgnore] public string inApp { get { return Get<string>("inApp"); } set { Set("inApp", value); } }
        [JsonIgnore] public string receipt { get { return Get<string>("receipt"); } set { Set("receipt", value); } }
        [JsonIgnore] public string key { get { return Get<string>("key"); } set { Set("key", value); } }
        [JsonIgnore] public string Idfa { get { return Get<string>("idfa"); } set { Set("idfa", value); } }
        [JsonIgnore] public string Quantity { get { return Get<string>("quantity"); } set { Set("quantity", value); } }
        [JsonIgnore] public string QuantityStrign { get { return Get<string>("quantityString"); } set { Set("quantityString", value); } }
        [JsonIgnore] public string CurrencyCode { get { return Get<string>("currencyCode"); } set { Set("currencyCode", value); } }
        [JsonIgnore] public string PackName { get { return Get<string>("packName"); } set { Set("packName", value); } }
    }

    public class CallInGame : CallBase
    {
        public CallInGame()
        {
            command = "inapp/ingame";
        }

        [JsonIgnore] public string inGame { get { return Get<string>("inGame"); } set { Set("inGame", value); } }
    }

    /// <summary>
    /// Asks the server whether a transaction id is valid; the reply's v tells.
    /// </summary>
    public class CallTestTid : CallBase
    {
        public bool v;

        public CallTestTid()
        {
            command = "inapp/testTid";
        }

        [JsonIgnore] public string tid { get { return Get<string>("tid"); } set { Set("tid", value); } }

        public class Factory : Zenject.Factory<CallTestTid> { }
    }
}

namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
    /// <summary>
    /// Buys a sale with a store purchase; the reply carries the transaction id, or noSales when
    /// the server has none running.
    /// </summary>
    public class CallPurchaseSale : zaltanix.coreserver.calls.inapp.CallInApp
    {
        public bool noSales;

        public CallPurchaseSale()
        {
            command = "sales/buy";
        }

        [JsonIgnore] public string saleId { get { return Get<string>("saleId"); } set { Set("saleId", value); } }
    }

    public class CallRefreshSales : zaltanix.coreserver.calls.CallBase
    {
        public bool noSales;

        public CallRefreshSales()
        {
            command = "sales/refresh";
        }

        public class Factory : Zenject.Factory<CallRefreshSales> { }
    }
}
