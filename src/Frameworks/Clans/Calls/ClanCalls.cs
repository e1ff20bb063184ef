/*
 * Declares the clan server calls. Each constructor sets the command path, and each parameter is a
 * property that reads and writes CallBase's named values under the key shown, marked JsonIgnore so
 * Newtonsoft.Json leaves the property itself out. Each call has a nested Zenject factory, bound as
 * a single in DIGameInstaller, that builds a new call on each Create.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.coreserver.calls;

namespace Zaltanix.Frameworks.Clans.Calls
{
    /// <summary>
    /// The clan calls. Their replies carry the clans and the player's clan state, which go into the
    /// local player's data.
    /// </summary>
    public class CallClan : CallBase
    {
        /// <summary>
        /// The "clanId" key is shared by create, join, leave, info and kick, all of which derive
        /// from this class.
        /// </summary>
        [JsonIgnore] public string ClanId { get { return Get<string>("clanId"); } set { Set("clanId", value); } }
    }

    public class CallCreateClan : CallClan
    {
        public CallCreateClan() { command = "clan/create"; }

        /// <summary>
        /// The "name" key also carries FuzzyName in CallFindClan.
        /// </summary>
        [JsonIgnore] public string ClanName { get { return Get<string>("name"); } set { Set("name", value); } }
        [JsonIgnore] public string ClanDescription { get { return Get<string>("description"); } set { Set("description", value); } }
        [JsonIgnore] public IDictionary<string, string> ClanVisuals { get { return Get<IDictionary<string, string>>("visuals"); } set { Set("visuals", value); } }

        public class Factory : Zenject.Factory<CallCreateClan> { }
    }

    public class CallJoinClan : CallClan
    {
        public CallJoinClan() { command = "clan/join"; }

        public class Factory : Zenject.Factory<CallJoinClan> { }
    }

    public class CallLeaveClan : CallClan
    {
        public CallLeaveClan() { command = "clan/leave"; }

        public class Factory : Zenject.Factory<CallLeaveClan> { }
    }

    public class CallGetClanInfo : CallClan
    {
        public CallGetClanInfo() { command = "clan/info"; }

        public class Factory : Zenject.Factory<CallGetClanInfo> { }
    }

    public class CallKickPlayerFromClan : CallClan
    {
        public CallKickPlayerFromClan() { command = "clan/kick"; }

        [JsonIgnore] public string MemberId { get { return Get<string>("memberId"); } set { Set("memberId", value); } }

        public class Factory : Zenject.Factory<CallKickPlayerFromClan> { }
    }

    public class CallFindClanSuggestions : CallBase
    {
        public CallFindClanSuggestions() { command = "clan/suggestions"; }

        /// <summary>
        /// This is a plain public field, not one of the named values the properties use.
        /// </summary>
        public List<string> clanIds;

        public class Factory : Zenject.Factory<CallFindClanSuggestions> { }
    }

    public class CallFindClan : CallFindClanSuggestions
    {
        /// <summary>
        /// The base constructor runs first and sets "clan/suggestions", then this one sets
        /// "clan/find", so the find call sends its own command and keeps the clanIds field.
        /// </summary>
        public CallFindClan() { command = "clan/find"; }

        [JsonIgnore] public string FuzzyName { get { return Get<string>("name"); } set { Set("name", value); } }

        /// <summary>
        /// The new modifier hides the inherited Factory, so CallFindClan.Factory builds find calls.
        /// </summary>
        public new class Factory : Zenject.Factory<CallFindClan> { }
    }

    /// <summary>
    /// This call derives from CallBase, not CallClan, so it has no ClanId; its "description" and
    /// "visuals" keys match those of the create call.
    /// </summary>
    public class CallUpdateClanDetails : CallBase
    {
        public CallUpdateClanDetails() { command = "clan/update"; }

        [JsonIgnore] public string Description { get { return Get<string>("description"); } set { Set("description", value); } }
        [JsonIgnore] public Dictionary<string, string> Visuals { get { return Get<Dictionary<string, string>>("visuals"); } set { Set("visuals", value); } }

        public class Factory : Zenject.Factory<CallUpdateClanDetails> { }
    }
}
