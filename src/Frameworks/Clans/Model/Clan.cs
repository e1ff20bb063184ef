using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public interface IClanMember
    {
        string Id { get; }
    }

    public interface IClan : IModel
    {
        IEnumerable<IClanMember> Members { get; }

        /// <summary>
        /// The member whose id is the leader's; null when the leader is not among the members.
        /// </summary>
        IClanMember Leader { get; }
        string LeaderId { get; }

        void AssociateWith(ClanDynamicModel data);
    }

    /// <summary>
    /// The clans that the local player's data holds.
    /// </summary>
    public interface IClansContainer
    {
        IEnumerable<string> Clans { get; }

        /// <summary>
        /// Null for an id the data does not hold.
        /// </summary>
        ClanDynamicModel GetClan(string id);
    }

    /// <summary>
    /// A clan as the server sends it.
    /// </summary>
    public class ClanDynamicModel
    {
        public string id;
        public string name;
        public string description;
        public Dictionary<string, string> visuals = new Dictionary<string, string>();
        public string leaderId;
        public List<ClanMemberDynamicModel> members = new List<ClanMemberDynamicModel>();
    }

    public class ClanMemberDynamicModel : IClanMember
    {
        public string id;

        public string Id
        {
            get { return id; }
        }
    }

    /// <summary>
    /// A clan over the data the server sent for it.
    /// </summary>
    public class Clan : IClan
    {
        public ClanDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public string LeaderId
        {
            get { return Data.leaderId; }
        }

        public IEnumerable<IClanMember> Members
        {
            get { return Data.members; }
        }

        public IClanMember Leader
        {
            get { return Data.members.Find(member => member.id == Data.leaderId); }
        }

        public void AssociateWith(ClanDynamicModel data)
        {
            Data = data;
        }
    }

    public class ClanFactory : Factory<IClan>
    {
    }

    /// <summary>
    /// The outcome of a clan operation. Server error codes are cast into it, so the values are the
    /// clan codes the server uses.
    /// </summary>
    public enum EClanOperationError
    {
        ServerUnknownError = 0,
        ServerException = 3,
        None = 1700,
        InvalidName = 1701,
        NameAlreadyInUse = 1702,
        NotEnoughLevel = 1703,
        NotEnoughResources = 1704,
        AlreadyInClan = 1705,
        ExitDelayNotExpired = 1706,
        NotInClan = 1707,
        NotEnoughPermissions = 1708,
        NoClanFound = 1709,
        MemberLimitReached = 1710
    }
}
