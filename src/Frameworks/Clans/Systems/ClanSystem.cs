/*
 * Runs the local player's clan operations (create, search, suggestions, fetch info, join, leave,
 * kick and edit details) against the server and keeps a client-side view of clans. Each public
 * operation first runs local eligibility checks. On failure it reports through the callback at
 * once and returns false; otherwise it builds a call object from an injected factory, sends it and
 * returns true before any reply arrives. On success a reply handler first copies clans from the
 * player's dynamic model into the clan warehouse, then looks clans up there, marks them in an
 * expiring cache as complete or partial, sends an analytics event and invokes the callback.
 * GetClan uses that cache to answer without a server call, and Initialize must run before any
 * operation touches it.
 */
using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.core.model.character;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Calls;
using Zaltanix.Frameworks.Clans.Model;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.calls;
using Zaltanix.Core.Analytics;
using Zaltanix.Kernel;
using Zaltanix.Kernel.Collections;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Systems
{
    /// <summary>
    /// IInitializable lets the container call Initialize after field injection, which is the
    /// earliest point the cache can be built from injected settings.
    /// </summary>
    public class ClanSystem : IClanSystem, IInitializable
    {
        /// <summary>
        /// The "localplayer" id selects the local player's user model, whose clanId, id_user,
        /// resources and clan leave and expel dates drive every eligibility check.
        /// </summary>
        [Inject(Id = "localplayer")]
        private UserModel                   _userModel                  = null;
        /// <summary>
        /// Cast to IClansContainer in RefreshWarehouses to read clan data; when the model does not
        /// implement that interface, no clans are ever registered.
        /// </summary>
        [Inject(Id = "localplayer")]
        private IGameDynamicModel           _gameDynamicModel           = null;
        [Inject]
        private GameSettings                _gameSettings               = null;
        [Inject]
        private ServerTimeController        _serverTime                 = null;
        [Inject]
        private UserController              _userController             = null;

        [Inject]
        private IWarehouse<Character>       _charactersWarehouse        = null;
        [Inject]
        private IGameStaticModel            _gameStaticModel            = null;
        /// <summary>
        /// Read only by GenerateClanId; the cooldown math and the cache use _serverTime.
        /// </summary>
        [Inject]
        private ServerTimeController        _timeController             = null;
        /// <summary>
        /// Shared lookup of IClan objects by clan id; reply handlers and membership checks read it,
        /// and RefreshWarehouses is the only method here that registers into it.
        /// </summary>
        [Inject]
        private IWarehouse<IClan>           _clansWarehouse             = null;
        /// <summary>
        /// Makes empty IClan instances that RefreshWarehouses binds to a dynamic clan model before
        /// registering them.
        /// </summary>
        [Inject]
        private ClanFactory                 _clanFactory                = null;

        /// <summary>
        /// Each factory yields a fresh call object per request, so parameters set on one request
        /// never carry into another.
        /// </summary>
        [Inject]
        private CallCreateClan.Factory              _callCreateClanFactory               = null;
        [Inject]
        private CallJoinClan.Factory                _callJoinClanFactory                 = null;
        [Inject]
        private CallFindClan.Factory                _callFindClanFactory                 = null;
        [Inject]
        private CallFindClanSuggestions.Factory     _callFindClanSuggestionsFactory      = null;
        [Inject]
        private CallGetClanInfo.Factory             _callGetClanInfoFactory              = null;
        [Inject]
        private CallKickPlayerFromClan.Factory      _callKickPlayerFromClanFactory       = null;
        [Inject]
        private CallLeaveClan.Factory               _callLeaveClanFactory                = null;
        [Inject]
        private CallUpdateClanDetails.Factory       _callUpdateClanDetailsFactory        = null;

        [Inject]
        private IMessageBusGlobalSubscriber _messageBus = null;

        /// <summary>
        /// Records which clans were fetched and whether fully or only as list results; it stays
        /// null until Initialize, so any cache use before then throws NullReferenceException.
        /// </summary>
        private ExpirablePartialUniqueList<IClan> _cachedClanInfo = null;
        
        [Inject]
        private IAnalyticsProvider _analyticsProvider = null;

        /// <summary>
        /// Dependencies arrive by field injection after construction, so nothing can be set up
        /// here.
        /// </summary>
        public ClanSystem()
        {

        }

        public void Initialize()
        {
            // Built here rather than in a field initializer because _serverTime and _gameSettings
            // are only injected after the constructor; the list receives the server clock and
            // CLANS_CACHE_EXPIRATION_TIME for judging expiry.
            _cachedClanInfo = new ExpirablePartialUniqueList<IClan>(_serverTime, _gameSettings.CLANS_CACHE_EXPIRATION_TIME);
        }

        /// <summary>
        /// Checks run in a fixed order (membership, then resources, then level), so a player
        /// failing several gets only the first error, e.g. AlreadyInClan even when also short of
        /// resources. A false return means the callback has already fired; true only means the
        /// request was sent.
        /// </summary>
        public bool Create(string name, string description,
                           IDictionary<string, string> visuals,
                           System.Action<IClan, EClanOperationError> onServerReply)
        {
            if (IsMember())
            {
                EClanOperationError error = EClanOperationError.AlreadyInClan;
                // Analytics go out before the callback, so a callback that throws still leaves the
                // failure recorded.
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);

                return false;
            }

            if (!HasResourcesToCreate())
            {
                EClanOperationError error = EClanOperationError.NotEnoughResources;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);

                return false;
            }

            if (!HasLevelToCreate())
            {
                EClanOperationError error = EClanOperationError.NotEnoughLevel;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);

                return false;
            }

            // The id is made on the client so the success handler can find the new clan in the
            // warehouse under the same key.
            string clanId = GenerateClanId();

            CallCreateClan call = _callCreateClanFactory.Create();
            call.ClanId = clanId;
            call.ClanName = name;
            call.ClanDescription = description;
            call.ClanVisuals = visuals;

            // The first lambda handles success and the second failure, whose reply errorCode is
            // cast straight to EClanOperationError, so server codes must line up with that enum's
            // values.
            call.Call(
                (reply) =>
                {
                    // Must precede the Find below, because the new clan reaches the warehouse only
                    // when RefreshWarehouses registers it from the dynamic model.
                    RefreshWarehouses();

                    IClan clan = _clansWarehouse.Find(clanId);
                    // Marked complete, so an immediate GetClan for this id is served from the
                    // warehouse without another request.
                    RefreshClanCache(clan, true);

                    SendClanCreatedAnalytic(name);

                    onServerReply(clan, EClanOperationError.None);
                },
                (reply) =>
                {
                    EClanOperationError error = (EClanOperationError)reply.errorCode;
                    SendClanCreateErrorAnalytic(name, error);
                    onServerReply(null, error);
                });

            return true;
        }

        /// <summary>
        /// Has no local checks and always returns true; any string, empty included, is sent as the
        /// search term.
        /// </summary>
        public bool Find(string fuzzyName, System.Action<IEnumerable<IClan>, EClanOperationError> onServerReply)
        {
            CallFindClan call = _callFindClanFactory.Create();
            call.FuzzyName = fuzzyName;

            call.Call(
                (reply) => {
                    RefreshWarehouses();

                    // The reply is downcast to read clanIds; if the cast fails or the ids are
                    // null, the callback still gets an empty list with None rather than an error.
                    CallFindClan replyResult = reply as CallFindClan;

                    List<IClan> clans = new List<IClan>();
                    if (replyResult != null) {
                        if (replyResult.clanIds != null) {
                            foreach (string clanId in replyResult.clanIds) {
                                // Ids the warehouse cannot resolve after the refresh are dropped,
                                // so the result can be shorter than clanIds.
                                IClan clan = _clansWarehouse.Find(clanId);

                                if (clan != null) {
                                    clans.Add(clan);
                                }
                            }
                        }
                    }

                    // Search results are cached as partial, so GetClan keeps asking the server for
                    // these clans until a complete fetch marks them otherwise.
                    RefreshClansCache(clans, false);

                    SendFindClanAnalytic(fuzzyName);

                    onServerReply(clans, EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendFindClanErrorAnalytic(fuzzyName, error);

                    onServerReply(null, error);
                });

            return true;
        }

        /// <summary>
        /// Same flow as Find without a search term; here the partial cache update runs only when
        /// clanIds is non-null, which changes nothing since an empty list marks no clans.
        /// </summary>
        public bool FindSuggestions(System.Action<IEnumerable<IClan>, EClanOperationError> onServerReply)
        {
            CallFindClanSuggestions call = _callFindClanSuggestionsFactory.Create();
            call.Call(
                (reply) => {
                    RefreshWarehouses();

                    CallFindClanSuggestions replyResult = reply as CallFindClanSuggestions;

                    List<IClan> clans = new List<IClan>();
                    if (replyResult != null) {
                        if (replyResult.clanIds != null) {
                            foreach (string clanId in replyResult.clanIds) {
                                IClan clan = _clansWarehouse.Find(clanId);

                            if (clan != null) {
                                    clans.Add(clan);
                                }
                            }

                            RefreshClansCache(clans, false);
                        }
                    }

                    SendFindClanSuggestionsAnalytic();

                    onServerReply(clans, EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendFindClanSuggestionsErrorAnalytic(error);

                    onServerReply(null, error);
                });

            return true;
        }

        /// <summary>
        /// Answers from the warehouse only when the clan is there and its cache entry exists, has
        /// not expired and is complete; on that path the callback runs synchronously before GetClan
        /// returns true.
        /// </summary>
        public bool GetClan(string clanId, System.Action<IClan, EClanOperationError> onServerReply)
        {
            IClan cachedClan = _clansWarehouse.Find(clanId);
            if (cachedClan != null) {
                if (IsCachedDataValid(cachedClan)) {
                    SendGetClanInfoAnalytic(clanId);

                    onServerReply(cachedClan, EClanOperationError.None);
                    return true;
                }
            }

            // Otherwise a request is sent even when a partial or expired copy is already in the
            // warehouse.
            CallGetClanInfo call = _callGetClanInfoFactory.Create();
            call.ClanId = clanId;
            call.Call(
                (reply) => {
                    RefreshWarehouses();

                    IClan info = _clansWarehouse.Find(clanId);

                    // A success reply that still leaves the warehouse without this id is reported
                    // as NoClanFound, to both analytics and the callback.
                    if (info == null) {
                        SendGetClanInfoErrorAnalytic(clanId, EClanOperationError.NoClanFound);

                        onServerReply(null, EClanOperationError.NoClanFound);

                        return;
                    }

                    RefreshClanCache(info, true);

                    SendGetClanInfoAnalytic(clanId);

                    onServerReply(info, EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendGetClanInfoErrorAnalytic(clanId, error);

                    onServerReply(null, error);
                }
            );

            return true;
        }

        /// <summary>
        /// Both guards match CanJoin: a member gets AlreadyInClan, and a player still inside the
        /// leave or expel cooldown gets ExitDelayNotExpired, with nothing sent.
        /// </summary>
        public bool Join(string clanId, System.Action<IClan, EClanOperationError> onServerReply)
        {
            if (IsMember()) {
                EClanOperationError error = EClanOperationError.AlreadyInClan;
                SendJoinClanErrorAnalytic(clanId, error);
                onServerReply(null, error);
                return false;
            }

            if (CalculateRemainigTimeToJoin() > 0) {
                EClanOperationError error = EClanOperationError.ExitDelayNotExpired;
                SendJoinClanErrorAnalytic(clanId, error);
                onServerReply(null, error);
                return false;
            }

            CallJoinClan call = _callJoinClanFactory.Create();
            call.ClanId = clanId;
            call.Call(
                (reply) => {
                    RefreshWarehouses();

                    IClan clan = _clansWarehouse.Find(clanId);

                    // Same fallback as GetClan: success without a resolvable clan becomes
                    // NoClanFound.
                    if (clan == null) {
                        SendJoinClanErrorAnalytic(clanId, EClanOperationError.NoClanFound);
                        onServerReply(null, EClanOperationError.NoClanFound);
                        return;
                    }

                    RefreshClanCache(clan, true);

                    SendJoinClanAnalytic(clanId);

                    onServerReply(clan, EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendJoinClanErrorAnalytic(clanId, error);
                    onServerReply(null, error);
                }
            );

            return true;
        }

        /// <summary>
        /// Only checks that the player is in some clan; clanId is forwarded to the call as given.
        /// </summary>
        public bool Leave(string clanId, System.Action<EClanOperationError> onServerReply)
        {
            if (!IsMember()) {
                EClanOperationError error = EClanOperationError.NotInClan;
                SendLeaveClanErrorAnalytic(clanId, error);
                onServerReply(error);
                return false;
            }

            CallLeaveClan call = _callLeaveClanFactory.Create();
            call.ClanId = clanId;
            call.Call(
                (reply) => {
                    // Only the warehouse refresh runs on success, and the callback carries no
                    // clan.
                    RefreshWarehouses();

                    SendLeaveClanAnalytic(clanId);

                    onServerReply(EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendLeaveClanErrorAnalytic(clanId, error);
                    onServerReply(error);
                }
            );

            return true;
        }

        /// <summary>
        /// Permission rests on the local player being member and leader of their own clan; userId
        /// is only forwarded as MemberId and used in analytics.
        /// </summary>
        public bool KickPlayer(string clanId, string userId, System.Action<EClanOperationError> onServerReply)
        {
            if (!IsMember()) {
                EClanOperationError error = EClanOperationError.NotInClan;
                SendKickPlayerErrorAnalytic(clanId, userId, error);
                onServerReply(error);
                return false;
            }

            // CanKickPlayers repeats the membership test, so this branch is reached only by a
            // member who is not leader, who gets NotEnoughPermissions rather than NotInClan.
            if (!CanKickPlayers()) {
                EClanOperationError error = EClanOperationError.NotEnoughPermissions;
                SendKickPlayerErrorAnalytic(clanId, userId, error);
                onServerReply(error);
                return false;
            }

            CallKickPlayerFromClan call = _callKickPlayerFromClanFactory.Create();
            call.ClanId = clanId;
            call.MemberId = userId;
            call.Call(
                (reply) => {
                    RefreshWarehouses();

                    IClan clan = _clansWarehouse.Find(clanId);
                    // Re-read after the refresh and cached as complete, so GetClan returns this
                    // clan from the warehouse without another request.
                    RefreshClanCache(clan, true);

                    SendKickPlayerAnalytic(clanId, userId);

                    onServerReply(EClanOperationError.None);
                },
                (reply) => {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendKickPlayerErrorAnalytic(clanId, userId, error);
                    onServerReply(error);
                }
            );

            return true;
        }

        /// <summary>
        /// Only a leading member may edit. The call carries no clan id, so on success the edited
        /// clan is taken from _userModel.clanId.
        /// </summary>
        public bool UpdateDetails(string description, Dictionary<string, string> visuals, System.Action<IClan, EClanOperationError> onServerReply)
        {
            if(!IsMember())
            {
                EClanOperationError error = EClanOperationError.NotInClan;
                SendUpdateDetailsErrorAnalytic(error);
                onServerReply(null, error);

                return false;
            }

            if(!IsLeader())
            {
                EClanOperationError error = EClanOperationError.NotEnoughPermissions;
                SendUpdateDetailsErrorAnalytic(error);
                onServerReply(null, error);

                return false;
            }

            CallUpdateClanDetails call = _callUpdateClanDetailsFactory.Create();

            // A null or empty description leaves Description unset, which lets UpdateVisuals
            // change only visuals; likewise null visuals leave Visuals unset for
            // UpdateDescription.
            if (!string.IsNullOrEmpty(description)) {
                call.Description = description;
            }

            if (visuals != null) {
                call.Visuals = visuals;
            }

            call.Call(
                (reply) =>
                {
                    RefreshWarehouses();

                    string clanId = _userModel.clanId;
                    IClan clan = _clansWarehouse.Find(clanId);

                    RefreshClanCache(clan, true);

                    SendUpdateDetailsAnalytic();

                    onServerReply(clan, EClanOperationError.None);
                },
                (reply) =>
                {
                    EClanOperationError error = (EClanOperationError) reply.errorCode;
                    SendUpdateDetailsErrorAnalytic(error);
                    onServerReply(null, error);
                });

            return true;
        }

        /// <summary>
        /// Returns whatever UpdateDetails returns, including false after its synchronous permission
        /// failures.
        /// </summary>
        public bool UpdateDescription(string description, System.Action<IClan, EClanOperationError> onServerReply)
        {
            return UpdateDetails(description, null, onServerReply);
        }

        public bool UpdateVisuals(Dictionary<string, string> visuals, System.Action<IClan, EClanOperationError> onServerReply)
        {
            return UpdateDetails(string.Empty, visuals, onServerReply);
        }

        /// <summary>
        /// Gives the same result as IsLeader, which itself requires membership.
        /// </summary>
        public bool CanKickPlayers()
        {
            if (!IsMember()) {
                return false;
            }

            if (!IsLeader()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null, empty or literal "none" clanId means no clan. Otherwise the player must also
        /// appear in that clan's Members in the warehouse, so a clan not yet registered by
        /// RefreshWarehouses reads as not a member.
        /// </summary>
        public bool IsMember()
        {
            if (string.IsNullOrEmpty(_userModel.clanId)) {
                return false;
            }

            if (_userModel.clanId == "none") {
                return false;
            }

            return IsMember(_userModel.id_user, _userModel.clanId);
        }

        /// <summary>
        /// Linear scan of Members by id; false when the clan is not in the warehouse.
        /// </summary>
        public bool IsMember(string memberId, string clanId)
        {
            IClan info = _clansWarehouse.Find(clanId);

            if (info == null) {
                return false;
            }

            foreach (IClanMember member in info.Members) {
                if (member.Id == memberId) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Requires membership first, then compares the clan's Leader.Id with the player's id_user.
        /// </summary>
        public bool IsLeader()
        {
            if (!IsMember()) {
                return false;
            }

            IClan info = _clansWarehouse.Find(_userModel.clanId);
            if (info == null) {
                return false;
            }

            if (info.Leader.Id != _userModel.id_user) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same test for any member, but compares the clan's LeaderId rather than Leader.Id.
        /// </summary>
        public bool IsLeader(string memberId, string clanId)
        {
            if (!IsMember(memberId, clanId)) {
                return false;
            }

            IClan info = _clansWarehouse.Find(clanId);
            if (info == null) {
                return false;
            }

            if (info.LeaderId != memberId) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors Join's two local guards with no server call, analytics or callback.
        /// </summary>
        public bool CanJoin()
        {
            if (IsMember()) {
                return false;
            }

            if (CalculateRemainigTimeToJoin() > 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors Create's three local guards in the same order, with no analytics or callback.
        /// </summary>
        public bool CanCreate()
        {
            if (IsMember()) {
                return false;
            }

            if (!HasResourcesToCreate()) {
                return false;
            }

            if (!HasLevelToCreate()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns seconds until the player may join again: 0 when both cooldowns have passed, else
        /// the larger remainder. Config hour counts are scaled by 3600, added to the stored leave
        /// and expel timestamps, and the current server timestamp is subtracted. Example: join
        /// hours 2 give 7200, and leave date 95000 at time 100000 gives 2200; expel hours 1 with
        /// expel date 0 give -96400; the result is 2200.
        /// </summary>
        public int CalculateRemainigTimeToJoin()
        {
            ConfigurationStaticModel config = _gameStaticModel.GetConfiguration();

            int expelCooldown = config.clan_expel_min_hours * 3600;
            int joinCooldown = config.clan_join_min_hours * 3600;

            int leave = _userModel.clanLeaveDate + joinCooldown;
            int expel = _userModel.clanExpelDate + expelCooldown;

            int joinRemTime = leave - _serverTime.GetServerTimestamp();
            int expelRemTime = expel - _serverTime.GetServerTimestamp();

            // Returns 0 only when both are non-positive; otherwise Max picks the positive one, so
            // the result is never negative.
            if (joinRemTime <= 0 && expelRemTime <= 0) {
                return 0;
            }

            return System.Math.Max(joinRemTime, expelRemTime);
        }

        /// <summary>
        /// A null or empty resource name in config means creation costs nothing. Otherwise the
        /// player's amount of that resource, read by name from resources, must be at least the
        /// configured amount; e.g. 500 held against 500 required passes.
        /// </summary>
        private bool HasResourcesToCreate()
        {
            ConfigurationStaticModel config = _gameStaticModel.GetConfiguration();

            string requiredResource = config.clan_creation_resource;
            if (string.IsNullOrEmpty(requiredResource)) {
                return true;
            }

            int requiredResourceAmount = config.clan_creation_resource_amount;

            int currentResourceAmount = _userModel.resources[requiredResource].Value;

            return currentResourceAmount >= requiredResourceAmount;
        }

        /// <summary>
        /// The player's character is looked up under "MAIN_PLAYER-" plus the id from
        /// UserController, and its Level must reach clan_creation_min_level.
        /// </summary>
        private bool HasLevelToCreate()
        {
            ConfigurationStaticModel config = _gameStaticModel.GetConfiguration();

            Character user = _charactersWarehouse.Find("MAIN_PLAYER-" + _userController.GetIdUser());

            int userLevel = user.Level;
            int requiredLevel = config.clan_creation_min_level;

            return userLevel >= requiredLevel;
        }

        /// <summary>
        /// Joins the user id and the current server timestamp, e.g. user "u7" at 5000 gives
        /// "CLAN_u7_5000".
        /// </summary>
        private string GenerateClanId()
        {
            return string.Format("CLAN_{0}_{1}", _userModel.id_user, _timeController.GetServerTimestamp());
        }

        /// <summary>
        /// For each clan id in the dynamic model that the warehouse lacks, creates an IClan bound
        /// to its ClanDynamicModel and registers it. Clans already registered are left untouched,
        /// and ids whose model lookup returns null are skipped.
        /// </summary>
        public void RefreshWarehouses()
        {
            IClansContainer clansContainer = _gameDynamicModel as IClansContainer;
            if (clansContainer == null) {
                return;
            }

            foreach (string clanId in clansContainer.Clans) {
                IClan clan = _clansWarehouse.Find(clanId);

                if (clan == null) {
                    ClanDynamicModel dynamicModel = clansContainer.GetClan(clanId);
                    if (dynamicModel != null) {
                        clan = _clanFactory.Create();
                        clan.AssociateWith(dynamicModel);

                        _clansWarehouse.Register(clanId, clan);
                    }
                }
            }

            // Called once after the loop, even when nothing new was registered.
            _clansWarehouse.ResolvePending();
        }

        /// <summary>
        /// Applies the same complete or partial flag to every clan in the sequence.
        /// </summary>
        private void RefreshClansCache(IEnumerable<IClan> clans, bool asComplete)
        {
            foreach (IClan clan in clans) {
                RefreshClanCache(clan, asComplete);
            }
        }

        /// <summary>
        /// Adds the clan once, marks it updated, and sets the complete or partial flag that
        /// IsCachedDataValid reads. A later partial refresh overrides a complete flag, so a clan
        /// listed in search results sends the next GetClan back to the server.
        /// </summary>
        private void RefreshClanCache(IClan clan, bool asComplete)
        {
            if (!_cachedClanInfo.Contains(clan)) {
                _cachedClanInfo.Add(clan);
            }

            _cachedClanInfo.SetAsUpdated(clan);

            if (asComplete) {
                _cachedClanInfo.SetAsComplete(clan);
            }
            else {
                _cachedClanInfo.SetAsPartial(clan);
            }
        }

        /// <summary>
        /// A clan is served from cache only when it is present, unexpired and complete; all three
        /// queries run even for an absent clan.
        /// </summary>
        private bool IsCachedDataValid(IClan clan)
        {
            bool containsClan = _cachedClanInfo.Contains(clan);
            bool isNotExpired = !_cachedClanInfo.IsExpired(clan);
            bool isComplete = _cachedClanInfo.IsComplete(clan);

            return containsClan && isNotExpired && isComplete;
        }

        /// <summary>
        /// Sends a design event with the clan name, then a resource event recording the creation
        /// cost as spent when that configured amount is positive.
        /// </summary>
        private void SendClanCreatedAnalytic(string name)
		{
		    string[]					tags = new string[]
		                                       {
                                                   "Clan",
                                                   "Operations"
                                               };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
		                                              {
		                                                  { "name", name }
		                                              };
		
		    DesignEvent					designEvent = new DesignEvent("CLAN_CREATION", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);

            ConfigurationStaticModel	config = _gameStaticModel.GetConfiguration();

		    string						requiredResource = config.clan_creation_resource;
		    int							requiredResourceAmount = config.clan_creation_resource_amount;

		    // Keyed on the amount, not the resource name, so a zero amount sends no resource
		    // event.
		    if (requiredResourceAmount > 0) {
                ResourceEvent			resourceEvent = new ResourceEvent(ResourceEvent.EType.Substraction, "Clan Operations", "Creation", requiredResourceAmount, requiredResource);
                _analyticsProvider.SendEvent(resourceEvent);
            }
        }

        /// <summary>
        /// Codes from NotEnoughResources through MemberLimitReached in EClanOperationError's
        /// numeric order, plus NotEnoughPermissions, are logged at Debug and all others at Error;
        /// the name argument does not reach the event.
        /// </summary>
        private void SendClanCreateErrorAnalytic(string name, EClanOperationError error)
        {
            ErrorEvent.ESeverity severity = ErrorEvent.ESeverity.Error;
            if ((error >= EClanOperationError.NotEnoughResources && error <= EClanOperationError.MemberLimitReached) || error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Debug;
            } 

            ErrorEvent errorEvent = new ErrorEvent("CLAN_CREATION_FAILED", severity, "Failed to create clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// Design event carrying the search term under "name" with the Clan and Operations tags.
        /// </summary>
        private void SendFindClanAnalytic(string fuzzyName)
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
                {
                    { "name", fuzzyName }
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_FIND", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Only the error reaches the event message; the search term is not sent.
        /// </summary>
        private void SendFindClanErrorAnalytic(string name, EClanOperationError error)
        {
            ErrorEvent errorEvent = new ErrorEvent("CLAN_FIND_FAILED", ErrorEvent.ESeverity.Error, "Failed to find clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// No parameters are attached, so null is passed for the dictionary.
        /// </summary>
        private void SendFindClanSuggestionsAnalytic()
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_FIND_SUGGESTIONS", null, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendFindClanSuggestionsErrorAnalytic(EClanOperationError error)
        {
            ErrorEvent errorEvent = new ErrorEvent("CLAN_FIND_SUGGESTIONS_FAILED", ErrorEvent.ESeverity.Error, "Failed to find clan suggestions with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// Sent for both cached and server-fetched answers.
        /// </summary>
        private void SendGetClanInfoAnalytic(string clanId)
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
                {
                    { "clanId", clanId }
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_GET_INFO", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Always Error, NoClanFound included.
        /// </summary>
        private void SendGetClanInfoErrorAnalytic(string clanId, EClanOperationError error)
        {
            ErrorEvent errorEvent = new ErrorEvent("CLAN_GET_INFO_FAILED", ErrorEvent.ESeverity.Error, "Failed to get info of a clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendJoinClanAnalytic(string clanId)
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
                {
                    { "clanId", clanId }
                    
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_JOIN", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Same enum range and NotEnoughPermissions test as the create-failure event, but those
        /// codes drop to Warning rather than Debug.
        /// </summary>
        private void SendJoinClanErrorAnalytic(string clanId, EClanOperationError error)
        {
            ErrorEvent.ESeverity severity = ErrorEvent.ESeverity.Error;
            if ((error >= EClanOperationError.NotEnoughResources && error <= EClanOperationError.MemberLimitReached) || error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Warning;
            }

            ErrorEvent errorEvent = new ErrorEvent("CLAN_JOIN_FAILED", severity, "Failed to join a clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendLeaveClanAnalytic(string clanId)
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
                {
                    { "clanId", clanId }
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_LEAVE", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Always Error, the local NotInClan rejection included.
        /// </summary>
        private void SendLeaveClanErrorAnalytic(string clanId, EClanOperationError error)
        {
            ErrorEvent errorEvent = new ErrorEvent("CLAN_LEAVE_FAILED", ErrorEvent.ESeverity.Error, "Failed to leave a clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// Records both the clan and the targeted user id.
        /// </summary>
        private void SendKickPlayerAnalytic(string clanId, string userId)
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            Dictionary<string, string>	eventParameters = new Dictionary<string, string>()
                {
                    { "clanId", clanId },
                    { "userId", userId }
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_KICK_PLAYER", eventParameters, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Only NotEnoughPermissions drops to Warning; NotInClan and server codes stay Error.
        /// </summary>
        private void SendKickPlayerErrorAnalytic(string clanId, string userId, EClanOperationError error)
        {
            ErrorEvent.ESeverity severity = ErrorEvent.ESeverity.Error;
            if (error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Warning;
            }

            ErrorEvent errorEvent = new ErrorEvent("CLAN_KICK_PLAYER_FAILED", severity, "Failed to kick player from a clan with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// No parameters, so the edited clan is not recorded.
        /// </summary>
        private void SendUpdateDetailsAnalytic()
        {
            string[]					tags = new string[]
                {
                    "Clan",
                    "Operations"
                };

            DesignEvent					designEvent = new DesignEvent("CLAN_UPDATE_DETAILS", null, tags);
            _analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Always Error, including the local NotInClan and NotEnoughPermissions rejections.
        /// </summary>
        private void SendUpdateDetailsErrorAnalytic(EClanOperationError error)
        {
            ErrorEvent errorEvent = new ErrorEvent("CLAN_UPDATE_DETAILS_FAILED", ErrorEvent.ESeverity.Error, "Failed to update clan details with error " + error);
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// Maps each listed error to an upper-case code string; any other value falls to
        /// "UNKNOWN_ERROR".
        /// </summary>
        private static string FromErrorToString(EClanOperationError error)
        {
            switch(error)
            {
                case EClanOperationError.AlreadyInClan:
                    return "ALREADY_IN_CLAN";
                case EClanOperationError.ExitDelayNotExpired:
                    return "EXIT_DELAY_NOT_EXPIRED";
                case EClanOperationError.InvalidName:
                    return "INVALID_NAME";
                case EClanOperationError.MemberLimitReached:
                    return "MEMBER_LIMIT_REACHED";
                case EClanOperationError.NameAlreadyInUse:
                    return "NAME_ALREADY_IN_USE";
                case EClanOperationError.NoClanFound:
                    return "NO_CLAN_FOUND";
                case EClanOperationError.None:
                    return "NONE";
                case EClanOperationError.NotEnoughLevel:
                    return "NOT_ENOUGH_LEVEL";
                case EClanOperationError.NotEnoughPermissions:
                    return "NOT_ENOUGH_PERMISSIONS";
                case EClanOperationError.NotEnoughResources:
                    return "NOT_ENOUGH_RESOURCES";
                case EClanOperationError.NotInClan:
                    return "NOT_IN_CLAN";
                case EClanOperationError.ServerException:
                    return "SERVER_EXCEPTION";
                case EClanOperationError.ServerUnknownError:
                    return "SERVER_UNKOWN_ERROR";
                default:
                    return "UNKNOWN_ERROR";
            }
        }
    }
}
