using Zaltanix.Frameworks.MVC;

namespace zaltanix.core.model.character
{
    /// <summary>
    /// A character over its saved data.
    /// </summary>
    public class Character : IModel
    {
        public CharacterDynamicModel Data { get; private set; }

        public Character(CharacterDynamicModel data)
        {
            Data = data;
        }

        public string Id
        {
            get { return Data.id; }
        }

        public int Level
        {
            get { return Data.level; }
        }
    }

    /// <summary>
    /// A character's saved data.
    /// </summary>
    public class CharacterDynamicModel
    {
        public string id;
        public int level;
    }
}
