using System;
using System.Reflection;

namespace Zaltanix.Lang
{
    /// <summary>
    /// A named enumeration: each value is a static readonly instance of the subclass, and each
    /// subclass names its default value.
    /// </summary>
    public abstract class EnumBaseType
    {
        public string Name { get; private set; }

        protected EnumBaseType(string name)
        {
            Name = name;
        }

        public abstract EnumBaseType GetDefaultValue();

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The static instance of T with that name, or T's default value for an unknown name. A
        /// real enum is parsed too, ignoring case, with its default for an unknown name.
        /// </summary>
        public static T Parse<T>(string name)
        {
            Type type = typeof(T);
            if (type.IsEnum)
            {
                object value;
                if (name != null && Enum.TryParse(type, name, true, out value) && Enum.IsDefined(type, value))
                {
                    return (T)value;
                }

                return default(T);
            }

            EnumBaseType any = null;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                EnumBaseType value = field.GetValue(null) as EnumBaseType;
                if (value == null || !type.IsInstanceOfType(value))
                {
                    continue;
                }

                if (string.Equals(value.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)(object)value;
                }

                any = any ?? value;
            }

            return any == null ? default(T) : (T)(object)any.GetDefaultValue();
        }

        public static T[] Parse<T>(string[] names)
        {
            return System.Array.ConvertAll(names, Parse<T>);
        }
    }
}
