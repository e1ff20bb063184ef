using System;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// Template shared by every entry of a group. QuestGroup exposes every field except id and
    /// quests. Dates are whole Unix seconds held in int.
    /// </summary>
    [Serializable]
    public class QuestGroupStaticModel
    {
        public string   id;                         // quest group template unique identifier
        public int      start_date;                 // Unix time when this quest group template starts to be active
        public int      end_date;                   // Unix time when this quest group template stops to be active
        public bool     active_on_register;         // if true, this quest group will be active and assigned once a player registers
        public int      active_quests;              // how many quests will be active (assigned and able to progress) at the same time
        public string   manager;                    // string of the type QuestManagerType. Every quest group is created with a QuestManager object
        public string[] quests;                     // array of quest_template ids the we want in this group
        public string   manager_parameter;          // optional string that will be camputed by the selected QuestManager, it's content depends on the selected QuestManager and the quests we want in this group
    }
}
