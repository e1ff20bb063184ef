using System;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// Quest template data. The reward_amount comment ties it index by index to reward_resource,
    /// and nothing here checks that their lengths match. The goal_* arrays carry no such check
    /// either.
    /// </summary>
    [Serializable]
    public class QuestStaticModel
    {
        public string                               id;                                           // Quest template unique identifier
        public bool                                 resolved_at_server;                            // if this quest will be resolved on the server 
        public string                               description;                                  // Translation file key of this quest description
        public string[]                             reward_resource;                              // array of strings types resources received on this quest completion. [gold, silver, item, character, xp, blazes]
        public int[]                                reward_amount;                                // amount of resources linked to reward_resource array
        public string[]                             goal_check;                                   // array of string with the action that when done, progress the quest.
        public string[]                             goal_context;                                 // array of string items with id's related to object of the quest.
        public string[]                             goal_parameter;                               // this array of strings is related to second parameter mostly used when we have conditions like bigger, smaller, bigger‐equal, or usually when we want amount values like "level‐>=‐5"
        public int[]                                goal_value;                                   // integer values that checks against the parameter
        public double[]                             goal_value_float;                                   // doble values that checks against the parameter
        public string                               reward_gacha;                                 // gacha asociat with the quest completion
        public string   reward_chest;      // if we have this chest_template string sets as reward for this quest, then it will be created and added to player chests. That chest has the same duration that it has in the template
        /// <summary>
        /// Separate from reward_resource, whose listed types also include xp, so a quest's data can
        /// grant xp in both places.
        /// </summary>
        public int                                  xp;                                           // amount of xp rewarded in the quest reward 
    }

}
