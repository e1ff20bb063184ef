using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// Keeps models by id. Find gives null for an id that is not registered.
    /// </summary>
    public interface IWarehouse<T> : IEnumerable<T> where T : class
    {
        T Find(string id);
        void Register(string id, T model);
        void Unregister(string id);
        void Clear();

        /// <summary>
        /// The models registered since the last resolve resolve their references to other models.
        /// </summary>
        void ResolvePending();

        /// <summary>
        /// Every model resolves its references to other models.
        /// </summary>
        void ResolveAllReferences();
    }

    /// <summary>
    /// A model that refers to other models by id and looks them up when its warehouse resolves.
    /// </summary>
    public interface IReferencesResolvable
    {
        void ResolveReferences();
    }
}
