using System;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.chests
{
    /// <summary>
    /// A chest of the player: its saved data and its template.
    /// </summary>
    public class ChestModel : IModel
    {
        public ChestDynamicModel data;
        public ChestStaticModel template;

        public ChestModel(ChestDynamicModel data, ChestStaticModel template)
        {
            this.data = data;
            this.template = template;
        }

        public string Id
        {
            get { return data.id; }
        }
    }

    /// <summary>
    /// A chest as it is saved with the player; the open times are the server's.
    /// </summary>
    public class ChestDynamicModel
    {
        public string id;
        public string templateId;
        public bool isOpening;
        public DateTime startOpenTime;
        public DateTime finishOpenTime;
    }

    public class ChestStaticModel
    {
        public string id;

        /// <summary>
        /// Seconds the chest takes to open.
        /// </summary>
        public int time_to_open;
    }
}
