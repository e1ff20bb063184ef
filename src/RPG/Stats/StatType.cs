/*
 * String-named enumeration of stat kinds built on EnumBaseType, with NONE as the default value and
 * HP and MAX_HP as the listed kinds.
 */
namespace Zaltanix.RPG.Stats
{
    using Zaltanix.Lang;

    public class StatType : EnumBaseType
    {
        public StatType(string name)
            : base(name)
        { }

        public override EnumBaseType GetDefaultValue()
        {
            return NONE;
        }

        #region List
        public static readonly StatType NONE = new StatType("NONE");

        public static readonly StatType HP = new StatType("HP");
        public static readonly StatType MAX_HP = new StatType("MAX_HP");
        #endregion
    }
}
