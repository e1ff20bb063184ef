/*
 * Joins a quest group's template with its per-player data. Template values such as the active
 * dates, the active-quest count and the manager settings are exposed as properties, next to the
 * player's start and refresh times. The Quests dictionary starts empty, with its capacity taken
 * from the data's quest entries. The nested Factory lets Zenject build a group from a template and
 * data pair.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroup : IModel
    {
        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public QuestGroupStaticModel Template { get; private set; }
        public QuestGroupDynamicModel Data { get; private set; }

        public int StartTime { get { return Template.start_date; } }
        public int EndTime { get { return Template.end_date; } }
        public bool ActiveOnRegister { get { return Template.active_on_register; } }
        public int ActiveQuests { get { return Template.active_quests; } }
        public string ManagerId { get { return Template.manager; } }
        public string ManagerParameter { get { return Template.manager_parameter; } }
        /// <summary>
        /// StartedTime and RefreshTime come from the player's data, while StartTime and EndTime
        /// come from the template.
        /// </summary>
        public int StartedTime { get { return Data.start_date; } }
        public int RefreshTime { get { return Data.end_date; } }

        public IDictionary<string, Quest> Quests { get; private set; }

        public QuestGroup(QuestGroupStaticModel template, QuestGroupDynamicModel data)
        {
            Template = template;
            Data = data;
            // Throws NullReferenceException if data or data.quests is null; the length only
            // presizes the dictionary and adds no entries.
            Quests = new Dictionary<string, Quest>(data.quests.Length);
        }

        public class Factory : Factory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup>
        {  
        }
    }
}
