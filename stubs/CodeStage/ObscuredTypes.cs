// Replacement for the anti-cheat plug-in's obscured types (CodeStage.AntiCheat.ObscuredTypes): each
// holds the plain value, converts to and from it implicitly, and prints it.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// The plug-in's obscured types also report memory tampering to its cheating detector; these
    /// keep no such check.
    /// </summary>
    public sealed class ObscuredString
    {
        private readonly string _value;
        private ObscuredString(string value) { _value = value; }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?._value;

        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is ObscuredString o && o._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }

    public struct ObscuredInt
    {
        private readonly int _value;
        private ObscuredInt(int value) { _value = value; }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value._value;

        public override string ToString() => _value.ToString();
    }

    public struct ObscuredFloat
    {
        private readonly float _value;
        private ObscuredFloat(float value) { _value = value; }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value._value;

        public override string ToString() => _value.ToString();
    }

    public struct ObscuredBool
    {
        private readonly bool _value;
        private ObscuredBool(bool value) { _value = value; }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value._value;

        public override string ToString() => _value.ToString();
    }
}
