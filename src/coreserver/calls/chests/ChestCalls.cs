/*
 * Declares the chest commands sent to the server and the prize model their replies carry. Each
 * call names its chest through Id and inherits Time from CallWithTime; both are kept in
 * callParameters rather than read from the reply. The calls that finish or skip an opening also
 * read the reply's prizes array.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls.gachas;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>
    /// One prize as the server sends it.
    /// </summary>
    [System.Serializable]
    public class GachaPrizesModel
    {
        public string type;
        public string id;
        public int quantity;
    }
}

namespace zaltanix.coreserver.calls.chests
{
    public class CallChest : CallWithTime
    {
        [JsonIgnore] public string Id { get { return Get<string>("id"); } set { Set("id", value); } }
    }

    /// <summary>
    /// A chest call whose reply carries the prizes.
    /// </summary>
    public class CallChestPrizes : CallChest
    {
        /// <summary>
        /// Filled from the reply, and stays null if the reply carries no prizes.
        /// </summary>
        public GachaPrizesModel[] prizes;
    }

    public class CallStartOpen : CallChest
    {
        public CallStartOpen() { command = "chest/startOpen"; }
    }

    public class CallOpenInstantly : CallChestPrizes
    {
        public CallOpenInstantly() { command = "chest/openInstantly"; }
    }

    public class CallFinishOpen : CallChestPrizes
    {
        public CallFinishOpen() { command = "chest/finishOpen"; }
    }

    public class CallFinishOpenFree : CallChestPrizes
    {
        public CallFinishOpenFree() { command = "chest/finishOpenFree"; }
    }

    public class CallFinishOpenInstantly : CallChestPrizes
    {
        public CallFinishOpenInstantly() { command = "chest/finishOpenInstantly"; }
    }
}
