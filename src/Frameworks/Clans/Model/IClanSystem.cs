/*
 * Declares the local player's clan operations and checks. Each server operation returns a bool at
 * once and passes its result, with an EClanOperationError, to the callback it is given. The
 * checks, CalculateRemainigTimeToJoin and RefreshWarehouses take no callback and answer directly.
 */
using System;
using System.Collections.Generic;

namespace Zaltanix.Frameworks.Clans.Model
{
    /// <summary>
    /// Clan operations for the local player; each reports its outcome to the callback.
    /// </summary>
    public interface IClanSystem
    {
        bool Create(string name, string description, IDictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        bool Find(string fuzzyName, Action<IEnumerable<IClan>, EClanOperationError> onServerReply);
        bool FindSuggestions(Action<IEnumerable<IClan>, EClanOperationError> onServerReply);
        bool GetClan(string clanId, Action<IClan, EClanOperationError> onServerReply);
        bool Join(string clanId, Action<IClan, EClanOperationError> onServerReply);
        /// <summary>
        /// Leave and KickPlayer report only an error code, with no clan.
        /// </summary>
        bool Leave(string clanId, Action<EClanOperationError> onServerReply);
        bool KickPlayer(string clanId, string userId, Action<EClanOperationError> onServerReply);
        bool UpdateDetails(string description, Dictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        bool UpdateDescription(string description, Action<IClan, EClanOperationError> onServerReply);
        bool UpdateVisuals(Dictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        bool CanKickPlayers();
        bool IsMember();
        /// <summary>
        /// The overloads with ids ask about the given member and clan. The overloads without
        /// arguments take no ids.
        /// </summary>
        bool IsMember(string memberId, string clanId);
        bool IsLeader();
        bool IsLeader(string memberId, string clanId);
        bool CanJoin();
        bool CanCreate();
        int CalculateRemainigTimeToJoin();
        void RefreshWarehouses();
    }
}
