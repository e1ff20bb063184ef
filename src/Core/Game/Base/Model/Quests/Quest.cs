using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// One quest of a group: its entry id and its template.
    /// </summary>
    public class Quest : IModel
    {
        public string Id { get; private set; }
        public QuestStaticModel Template { get; private set; }

        public Quest(string id, QuestStaticModel template)
        {
            Id = id;
            Template = template;
        }
    }
}
