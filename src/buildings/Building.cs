using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;

namespace zaltanix.buildings
{
    /// <summary>
    /// A building of the player over its saved data and its template.
    /// </summary>
    public class Building : IModel
    {
        public BuildingDynamicModel Data { get; private set; }
        public BuildingStaticModel Template { get; private set; }

        public Building(BuildingDynamicModel data, BuildingStaticModel template)
        {
            Data = data;
            Template = template;
        }

        public string Id
        {
            get { return Data.id; }
        }

        public int Level
        {
            get { return Data.level; }
        }

        public bool IsBuilding
        {
            get { return Data.isBuilding; }
        }
    }

    /// <summary>
    /// A building as it is saved with the player; a build in progress started at buildStartTime
    /// (server seconds).
    /// </summary>
    public class BuildingDynamicModel
    {
        public string id;
        public string templateId;
        public int level;
        public bool isBuilding;
        public int buildStartTime;
    }

    public class BuildingStaticModel
    {
        public string id;

        /// <summary>
        /// Seconds each level takes to build, from level 1.
        /// </summary>
        public int[] build_times = new int[0];
    }

    public class BuildingCreatedEvent : IMessageBusEvent
    {
        public Building building;
    }

    public class BuildingFinishedEvent : IMessageBusEvent
    {
        public Building building;
    }
}
