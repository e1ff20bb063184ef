// Replacement for the Haxe C# runtime's top-level classes (haxe.root): arrays, Std, Reflect,
// StringTools and Date, with Haxe's results (null or NaN) for text that does not parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using haxe.lang;

namespace haxe.root
{
    /// <summary>What the printer and the runtime read of any array.</summary>
    public interface IHxArray
    {
        int length { get; }
        object Get(int index);
    }

    public class Array<T> : HxObject, IHxArray
    {
        private readonly List<T> _items;

        public Array() { _items = new List<T>(); }

        public Array(T[] items) { _items = new List<T>(items); }

        public int length => _items.Count;

        public T this[int index]
        {
            get => __get(index);
            set
            {
                while (_items.Count <= index) _items.Add(default(T));
                _items[index] = value;
            }
        }

        /// <summary>An index out of range gives the default value, as in Haxe.</summary>
        public T __get(int index) => index >= 0 && index < _items.Count ? _items[index] : default(T);

        public int push(T x)
        {
            _items.Add(x);
            return _items.Count;
        }

        public T pop()
        {
            if (_items.Count == 0) return default(T);
            T last = _items[_items.Count - 1];
            _items.RemoveAt(_items.Count - 1);
            return last;
        }

        /// <summary>A position past the end appends; a negative one counts from the end.</summary>
        public void insert(int pos, T x)
        {
            if (pos < 0) pos = Math.Max(0, _items.Count + pos + 1);
            _items.Insert(Math.Min(pos, _items.Count), x);
        }

        public T[] ToArray() => _items.ToArray();

        object IHxArray.Get(int index) => __get(index);
    }

    public static class Std
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>A whole number in [0, x); 0 when x is not positive.</summary>
        public static int random(int x) => x <= 0 ? 0 : _random.Next(x);

        /// <summary>The leading integer of the text (decimal or 0x hex); null when there is none.</summary>
        public static int? parseInt(string x)
        {
            if (x == null) return null;
            string s = x.TrimStart();
            int i = 0;
            bool negative = false;
            if (i < s.Length && (s[i] == '-' || s[i] == '+')) negative = s[i++] == '-';
            if (i + 1 < s.Length && s[i] == '0' && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                int start = i + 2, end = start;
                while (end < s.Length && Uri.IsHexDigit(s[end])) end++;
                if (end == start) return null;
                int hex = unchecked((int)long.Parse(s.Substring(start, end - start), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                return negative ? -hex : hex;
            }
            int digits = i;
            while (digits < s.Length && char.IsDigit(s[digits])) digits++;
            if (digits == i) return null;
            long value = long.Parse(s.Substring(i, digits - i), CultureInfo.InvariantCulture);
            return unchecked((int)(negative ? -value : value));
        }

        /// <summary>The leading number of the text; NaN when there is none.</summary>
        public static double parseFloat(string x)
        {
            if (x == null) return double.NaN;
            string s = x.TrimStart();
            for (int end = s.Length; end > 0; end--)
            {
                if (double.TryParse(s.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            }
            return double.NaN;
        }
    }

    public static class Reflect
    {
        public static bool hasField(object o, string field)
        {
            int hash = FieldLookup.hash(field);
            if (o is DynamicObject d) return d.Has(hash);
            return o is HxObject && fieldsOf(o).Contains(field);
        }

        public static object field(object o, string field) => Runtime.getField(o, field, FieldLookup.hash(field), false);

        public static void setField(object o, string field, object value) => Runtime.setField(o, field, FieldLookup.hash(field), value);

        public static Array<object> fields(object o)
        {
            var names = new Array<object>();
            if (o is HxObject hx) hx.__hx_getFields(names);
            return names;
        }

        private static List<object> fieldsOf(object o) => new List<object>(fields(o).ToArray());
    }

    public static class StringTools
    {
        public static string replace(string s, string sub, string by) => sub.Length == 0 ? s : s.Replace(sub, by);
    }

    public class Date : HxObject
    {
        public static readonly long epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        public DateTime date;

        public Date(DateTime date) { this.date = date; }

        /// <summary>Local time from "YYYY-MM-DD hh:mm:ss" or "YYYY-MM-DD"; other text throws.</summary>
        public static Date fromString(string s)
        {
            DateTime d = DateTime.ParseExact(s, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return new Date(DateTime.SpecifyKind(d, DateTimeKind.Local));
        }
    }
}

namespace haxe.ds
{
    public class StringMap : haxe.lang.HxObject
    {
        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        public object @get(string key) => _map.TryGetValue(key, out object value) ? value : null;

        public void @set(string key, object value) => _map[key] = value;

        public IEnumerable<string> keys() => _map.Keys;
    }
}

/// <summary>
/// The untyped array form. It sits in the global namespace, so a file that imports both System and
/// haxe.root finds it before System.Array.
/// </summary>
public class Array : haxe.lang.HxObject, haxe.root.IHxArray
{
    private readonly List<object> _items;

    public Array(object[] items) { _items = new List<object>(items); }

    public int length => _items.Count;

    public object this[int index] => __get(index);

    public object __get(int index) => index >= 0 && index < _items.Count ? _items[index] : null;

    public int push(object x)
    {
        _items.Add(x);
        return _items.Count;
    }

    object haxe.root.IHxArray.Get(int index) => __get(index);
}
