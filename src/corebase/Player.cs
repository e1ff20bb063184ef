using Zaltanix.Frameworks.MVC;
using Zaltanix.Serialization;
using Zaltanix.Messaging;
using System.Collections.Generic;
using Zenject;
using Zaltanix.RPG.Stats;
using zaltanix.core.model.character;
using zaltanix.core.model.party;
using zaltanix.coreserver.controllers;
using zaltanix.source;
using zaltanix.components.model;
using zaltanix.corebase;

namespace zaltanix.corebase
{
    public class Player
    {
        /// <summary>
        /// Manages all possible dynamic changes on the player during gameplay.
        /// We separate the data of the player from all the methods of this class.
        /// This allow us to get a snapshot anytime to save or send around.
        /// </summary>
        public PlayerDynamicModel Data { get; private set; }

        /// <summary>
        /// A list containing all the characters owned by the player.
        /// </summary>
        public List<Character> OwnedCharacters { get; private set; }

        /// <summary>
        /// Container constructor; Data stays null until Init runs.
        /// </summary>
        [Inject]
        public Player() { 
        }

        public Player(PlayerDynamicModel data)
        {
            Init(data);
        }

        /// <summary>
        /// Keeps the given model itself, not a copy, so later changes through Data show up in the
        /// caller's model.
        /// </summary>
        public virtual void Init(PlayerDynamicModel data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Contains all the info about the player that can be dynamically changed during gameplay.
    /// We separate only this part of the Player class in order to have a snapshot of what should be
    /// saved on the server or local data.
    /// </summary>
    public class PlayerDynamicModel
    {
        /// <summary>
        /// List of all characters owned by the player.
        /// </summary>
        public string[] ownedCharactersId;

        /// <summary>
        /// List of all items owned by the player.
        /// </summary>
        public string[] ownedItemsId;

        /// <summary>
        /// List of all buildings owned by the player.
        /// </summary>
        public string[] ownedBuildingsId;
    }

    /// <summary>
    /// Carries the server error code of a failed or mismatched sync. ItemSystem publishes it on the
    /// global message bus.
    /// </summary>
    public struct SyncErrorEvent : IMessageBusEvent
    {
        public readonly int ErrorCode;
        public SyncErrorEvent(int erroCode)
        {
            this.ErrorCode = erroCode;
        }
    }
}
