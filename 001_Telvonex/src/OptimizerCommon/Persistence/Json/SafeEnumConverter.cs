/*
 * Writes a SafeEnum<T> to JSON as a bare integer and reads it back from one. It uses reflection on
 * the type's non-public members: a non-public instance constructor taking an int, and a non-public
 * field named "underlyingValue". Renaming or changing either member breaks this converter at run
 * time, not at compile time.
 */
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Persistence.Json
{
    internal class SafeEnumConverter<T> : JsonConverter where T : Enum
    {
        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType,
                                        object existingValue, JsonSerializer serializer)
        {
            // Only integer tokens are accepted. A string, a float or a JSON null throws here.
            if (reader.TokenType != JsonToken.Integer)
            {
                throw new JsonSerializationException("Integer is expected for SafeEnum");
            }

            // Newtonsoft reports integers as long. Convert.ToInt32 throws OverflowException for
            // values outside the int range.
            int underlyingValue = Convert.ToInt32(reader.Value);
            var enumType = typeof(SafeEnum<T>);

            const BindingFlags ctorFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The value is handed straight to the constructor. This converter does not check it
            // against the members of T.
            var ctor = enumType.GetConstructor(ctorFlags, null, new[] { typeof(int) }, null);
            return ctor.Invoke(new object[] { underlyingValue });
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast throws InvalidCastException for any other type. CanConvert limits use to
            // exactly SafeEnum<T>.
            var safeEnum = (SafeEnum<T>)value;
            writer.WriteValue(GetUnderlyingValue(safeEnum));
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SafeEnum<T>);
        }

        private int GetUnderlyingValue(object instance)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            return (int)typeof(SafeEnum<T>).GetField("underlyingValue", flags).GetValue(instance);
        }
    }
}
