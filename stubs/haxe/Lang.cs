// Replacement for the Haxe C# runtime (haxe.lang): dynamic objects and field access by name hash,
// functions and closures, and the string helpers the compiled code calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using haxe.root;

namespace haxe.lang
{
    public class EmptyObject
    {
        public static readonly EmptyObject EMPTY = new EmptyObject();
    }

    /// <summary>Base of the compiled classes; subclasses override the dynamic accessors for their fields.</summary>
    public class HxObject
    {
        public virtual object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            if (throwErrors) throw new HaxeException("Field not found: " + field);
            return isCheck ? Runtime.undefined : null;
        }

        public virtual double __hx_getField_f(string field, int hash, bool throwErrors, bool handleProperties) =>
            Runtime.toDouble(__hx_getField(field, hash, throwErrors, false, handleProperties));

        public virtual object __hx_setField(string field, int hash, object value, bool handleProperties) =>
            throw new HaxeException("Cannot write field: " + field);

        public virtual double __hx_setField_f(string field, int hash, double value, bool handleProperties)
        {
            __hx_setField(field, hash, value, handleProperties);
            return value;
        }

        public virtual object __hx_invokeField(string field, int hash, Array<object> dynargs) =>
            __hx_invokeField(field, hash, new global::Array(dynargs.ToArray()));

        public virtual object __hx_invokeField(string field, int hash, global::Array dynargs) =>
            throw new HaxeException("Method not found: " + field);

        /// <summary>Lists the field names; the generic and the plain array forms meet here.</summary>
        public virtual void __hx_getFields(Array<object> baseArr)
        {
            var names = new global::Array(new object[0]);
            __hx_getFields(names);
            for (int i = 0; i < names.length; i++) baseArr.push(names[i]);
        }

        public virtual void __hx_getFields(global::Array baseArr) { }
    }

    /// <summary>An anonymous object: fields kept in the order they were first set.</summary>
    public class DynamicObject : HxObject
    {
        /// <summary>
        /// Fields are kept in the order they were first set and found by linear search, whereas
        /// Haxe's DynamicObject keeps its hashes sorted for binary search. Field lists, and so
        /// printed JSON, can therefore come out in a different order than Haxe's.
        /// </summary>
        private readonly List<int> _hashes = new List<int>();
        private readonly List<object> _values = new List<object>();

        public DynamicObject(int[] hashes, object[] values, int[] hashes_f, double[] values_f)
        {
            for (int i = 0; i < hashes.Length; i++) Set(hashes[i], values[i]);
            for (int i = 0; i < hashes_f.Length; i++) Set(hashes_f[i], values_f[i]);
        }

        internal bool Has(int hash) => _hashes.Contains(hash);

        private object Set(int hash, object value)
        {
            int i = _hashes.IndexOf(hash);
            if (i < 0)
            {
                _hashes.Add(hash);
                _values.Add(value);
            }
            else
            {
                _values[i] = value;
            }
            return value;
        }

        public override object __hx_getField(string field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            int i = _hashes.IndexOf(hash);
            if (i >= 0) return _values[i];
            return isCheck ? Runtime.undefined : null;
        }

        public override object __hx_setField(string field, int hash, object value, bool handleProperties) => Set(hash, value);

        public override double __hx_setField_f(string field, int hash, double value, bool handleProperties)
        {
            Set(hash, value);
            return value;
        }

        public override void __hx_getFields(Array<object> baseArr)
        {
            foreach (int hash in _hashes) baseArr.push(FieldLookup.name(hash));
        }

        public override string ToString() => Runtime.toString(this);
    }

    /// <summary>Field names by hash: h = h * 223 + byte over the UTF-8 bytes, low 31 bits kept.</summary>
    public static class FieldLookup
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        public static int hash(string name)
        {
            int h = 0;
            unchecked
            {
                foreach (byte b in Encoding.UTF8.GetBytes(name)) h = h * 223 + b;
            }
            h &= 0x7FFFFFFF;
            lock (_names) _names[h] = name;
            return h;
        }

        public static string name(int hash)
        {
            lock (_names) return _names.TryGetValue(hash, out string n) ? n : "#" + hash;
        }
    }

    public class HaxeException : Exception
    {
        public HaxeException(string message) : base(message) { }
    }

    public class Function
    {
        public Function(int arity, int type) { }

        public virtual object __hx_invokeDynamic(Array<object> dynArgs) => throw new HaxeException("Function is not callable");

        public virtual object __hx_invoke1_o(double __fn_float1, object __fn_dyn1) =>
            __hx_invokeDynamic(new Array<object>(new[] { __fn_dyn1 == Runtime.undefined ? __fn_float1 : __fn_dyn1 }));
    }

    /// <summary>A method taken as a value: calling it invokes the method on its object.</summary>
    public class Closure : Function
    {
        private readonly object _target;
        private readonly string _field;
        private readonly int _hash;

        public Closure(object target, string field, int hash) : base(-1, -1)
        {
            _target = target;
            _field = field;
            _hash = hash;
        }

        public override object __hx_invokeDynamic(Array<object> dynArgs) => Runtime.callField(_target, _field, _hash, dynArgs);
    }

    public static class Runtime
    {
        public static readonly object undefined = new object();

        public static object getField(object obj, string field, int fieldHash, bool throwErrors)
        {
            FieldLookup.hash(field);
            if (obj is HxObject hx) return hx.__hx_getField(field, fieldHash, throwErrors, false, false);
            // A value that is not an HxObject, a string included, gives null or an exception here.
            // The Haxe runtime instead reads a string's fields, such as length, and reads other
            // .NET objects' members by reflection.
            if (throwErrors) throw new HaxeException("Field not found: " + field + " on " + (obj == null ? "null" : obj.GetType().Name));
            return null;
        }

        public static object setField(object obj, string field, int fieldHash, object value)
        {
            FieldLookup.hash(field);
            return ((HxObject)obj).__hx_setField(field, fieldHash, value, false);
        }

        public static double setField_f(object obj, string field, int fieldHash, double value)
        {
            FieldLookup.hash(field);
            return ((HxObject)obj).__hx_setField_f(field, fieldHash, value, false);
        }

        /// <summary>Calls a method of an object, or a method of a string (split, toLowerCase).</summary>
        public static object callField(object obj, string field, int fieldHash, Array<object> args)
        {
            // Only split, toLowerCase and toUpperCase are handled for strings. Any other string
            // method, such as indexOf or substr, falls through to the exception below, whereas the
            // Haxe runtime dispatches every String method.
            if (obj is string s)
            {
                switch (field)
                {
                    case "split":
                        Array<string> parts = StringExt.split(s, toString(args[0]));
                        return new Array<object>(parts.ToArray());
                    case "toLowerCase": return s.ToLowerInvariant();
                    case "toUpperCase": return s.ToUpperInvariant();
                }
            }
            if (obj is HxObject hx) return hx.__hx_invokeField(field, fieldHash, args ?? new Array<object>());
            throw new HaxeException("Method not found: " + field);
        }

        public static string concat(string a, string b) => (a ?? "null") + (b ?? "null");

        public static int toInt(object obj)
        {
            switch (obj)
            {
                case null: return 0;
                case int i: return i;
                case double d: return (int)d;
                case float f: return (int)f;
                case long l: return (int)l;
                case bool b: return b ? 1 : 0;
                default: return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
            }
        }

        public static double toDouble(object obj) => obj == null ? 0.0 : Convert.ToDouble(obj, CultureInfo.InvariantCulture);

        public static bool toBool(object obj) => obj != null && (obj is bool b ? b : toDouble(obj) != 0);

        /// <summary>Haxe's text for a value: whole floats without a fraction, bools in lower case, objects as { a : 1 }.</summary>
        public static string toString(object obj)
        {
            switch (obj)
            {
                case null: return "null";
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case double d: return FormatFloat(d);
                case float f: return FormatFloat(f);
                case DynamicObject o:
                    var fields = Reflect.fields(o);
                    var sb = new StringBuilder("{ ");
                    for (int i = 0; i < fields.length; i++)
                    {
                        if (i > 0) sb.Append(", ");
                        string name = (string)fields[i];
                        sb.Append(name).Append(" : ").Append(toString(Reflect.field(o, name)));
                    }
                    return sb.Append(fields.length > 0 ? " }" : "}").ToString();
                case IConvertible c: return c.ToString(CultureInfo.InvariantCulture);
                default: return obj.ToString();
            }
        }

        internal static string FormatFloat(double d)
        {
            if (double.IsNaN(d)) return "NaN";
            if (double.IsPositiveInfinity(d)) return "Infinity";
            if (double.IsNegativeInfinity(d)) return "-Infinity";
            return d.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    public static class StringExt
    {
        public static int indexOf(string me, string str, object startIndex)
        {
            int start = startIndex == null ? 0 : Math.Max(0, Runtime.toInt(startIndex));
            return start > me.Length ? -1 : me.IndexOf(str, start, StringComparison.Ordinal);
        }

        public static Array<string> split(string me, string delimiter)
        {
            if (delimiter.Length == 0)
            {
                var chars = new string[me.Length];
                for (int i = 0; i < me.Length; i++) chars[i] = me[i].ToString();
                return new Array<string>(chars);
            }
            return new Array<string>(me.Split(new[] { delimiter }, StringSplitOptions.None));
        }

        /// <summary>Haxe's substr: a negative position counts from the end; a null length takes the rest.</summary>
        public static string substr(string me, int pos, object len)
        {
            int length = len == null ? me.Length : Runtime.toInt(len);
            if (pos < 0) pos = Math.Max(0, me.Length + pos);
            if (length < 0) length = Math.Max(0, me.Length + length - pos);
            if (pos >= me.Length || length == 0) return "";
            return me.Substring(pos, Math.Min(length, me.Length - pos));
        }
    }
}

namespace cs
{
    public static class Boot
    {
        public static bool initialized { get; private set; }

        /// <summary>Marks the runtime as started; this replacement needs no other set-up.</summary>
        public static void init()
        {
            initialized = true;
        }
    }
}
