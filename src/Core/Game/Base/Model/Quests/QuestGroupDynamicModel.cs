using System;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// Per-player state of one quest group. QuestGroup reads id, start_date, end_date and the
    /// length of quests.
    /// </summary>
    [Serializable]
    public class QuestGroupDynamicModel
    {
        public string id;                       // quest group entry id
        public string template_id;              // questGroupTemplate group of this quest
        public int  start_date;                 // Unix time when this quest started (optional)
        public int  end_date;                   // Unix time when this quest group will be refreshed
        public string[] quests;                 // array of quest_entry strings in the format "questTemplateId_<number>"
    }
}
