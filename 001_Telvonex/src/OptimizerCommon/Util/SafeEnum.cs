using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// An enum value that keeps any stored number, also one that T does not define, so data from a
    /// newer version still loads. SafeEnumConverter reads the private int constructor and the field
    /// "underlyingValue" by reflection.
    /// </summary>
    internal struct SafeEnum<T> : IEquatable<SafeEnum<T>> where T : Enum
    {
        private readonly int underlyingValue;

        public SafeEnum(T value)
        {
            underlyingValue = Convert.ToInt32(value);
        }

        private SafeEnum(int value)
        {
            underlyingValue = value;
        }

        public bool HasFlag(T flag)
        {
            var flagValue = Convert.ToInt32(flag);
            return (underlyingValue & flagValue) == flagValue;
        }

        public static explicit operator T(SafeEnum<T> value) => (T)Enum.ToObject(typeof(T), value.underlyingValue);

        public static implicit operator SafeEnum<T>(T value) => new SafeEnum<T>(value);

        public static SafeEnum<T> operator |(SafeEnum<T> a, SafeEnum<T> b) => new SafeEnum<T>(a.underlyingValue | b.underlyingValue);

        public static bool operator ==(SafeEnum<T> a, SafeEnum<T> b) => a.underlyingValue == b.underlyingValue;

        public static bool operator !=(SafeEnum<T> a, SafeEnum<T> b) => a.underlyingValue != b.underlyingValue;

        public bool Equals(SafeEnum<T> other) => underlyingValue == other.underlyingValue;

        public override bool Equals(object obj) => obj is SafeEnum<T> other && Equals(other);

        public override int GetHashCode() => underlyingValue;

        public override string ToString() => ((T)this).ToString();
    }
}
