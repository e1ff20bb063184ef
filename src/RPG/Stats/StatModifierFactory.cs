/*
 * Creates stat modifiers either from explicit arguments or by parsing short text such as "10",
 * "*1.5" or "%20". The subtraction variants reuse the add and multiply types with the value
 * negated.
 */
using System.Globalization;

namespace Zaltanix.RPG.Stats
{
    public class StatModifierFactory
    {
        public StatModifier CreateAddModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified)
        {
            return new AddStatModifier(type, id, value, permanent, valueType);
        }

        public StatModifier CreateMultModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified)
        {
            return new MultiplyStatModifier(type, id, value, permanent, valueType);
        }

        /// <summary>
        /// Negates the value, so 5 produces an add modifier of -5.
        /// </summary>
        public StatModifier CreateSubModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified)
        {
            return new AddStatModifier(type, id, -value, permanent, valueType);
        }

        /// <summary>
        /// Negates the factor, so 2 produces a multiply modifier of -2, not one of 0.5.
        /// </summary>
        public StatModifier CreateSubMultModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified)
        {
            return new MultiplyStatModifier(type, id, -value, permanent, valueType);
        }

        /// <summary>
        /// A leading '%' selects a percentage modifier (a rounded one when round is true), a
        /// leading '*' selects a multiply modifier, and no prefix selects an add modifier; every
        /// modifier made here has an empty ID. Only one prefix is stripped, so "%*5" fails to parse
        /// and yields NullModifier.
        /// </summary>
        public StatModifier Parse(string v, StatType type, bool permanent, bool round = false, EStatValueType valueType = EStatValueType.Modified)
        {
            float parse;

            v = v.ToLower();

            string result = "";
            string sign = "";
            if (v.StartsWith("%"))
            {
                sign = "%";
                result = v.Substring(1);
            }
            else if (v.StartsWith("*"))
            {
                sign = "*";
                result = v.Substring(1);
            }
            else {

                result = v;
            }

            // The text is read with the invariant culture's number format on every machine.
            if (float.TryParse(result, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parse))
            {
                if (sign.Equals("%") && !round)
                {
                    return new PercentageStatModifier(type, "", parse, permanent, valueType);
                }
                else if (sign.Equals("%") & round)
                {
                    return new RoundedPercentageStatModifier(type, "", parse, permanent, valueType);
                }
                else if (sign.Equals("*"))
                {
                    return new MultiplyStatModifier(type, "", parse, permanent, valueType);
                }
                else
                {
                    return new AddStatModifier(type, "", parse, permanent, valueType);
                }
            }
            else
            {
                // The shared NullModifier is returned, not null, so callers check for it rather
                // than for null.
                return StatModifier.NullModifier;
            }
        }
    }
}
