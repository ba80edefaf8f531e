/*
 * Wraps a device identifier string so it can be compared, hashed and converted as a value. It can
 * be built from a raw string, or from an FQID or Item, where it takes the string form of the
 * object id. Equality and hashing use only that string. DeviceIdConverter lets string-to-DeviceId
 * conversion go through the TypeConverter mechanism.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// The TypeConverter attribute routes string-to-DeviceId conversion through DeviceIdConverter.
    /// </summary>
    [Localizable(false)]
    [TypeConverter(typeof(DeviceIdConverter))]
    [DataContract]
    internal class DeviceId
    {
        [JsonConstructor]
        public DeviceId(string id)
        {
            // The string is stored as given, without validation. Two instances whose Id is null
            // compare equal.
            Id = id;
        }

        public DeviceId(FQID fqid)
        {
            Id = fqid.ObjectId.ToString();
        }

        public DeviceId(Item item)
        {
            Id = item.FQID.ObjectId.ToString();
        }

        [DataMember(Name = "Id")]
        public string Id { get; }

        public static bool operator ==(DeviceId left, DeviceId right)
        {
            // The default comparer handles nulls before calling Equals. Two null references are
            // equal, and a null compared with an instance is not.
            return EqualityComparer<DeviceId>.Default.Equals(left, right);
        }

        public static bool operator !=(DeviceId left, DeviceId right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // Only Id is compared, with ordinal string equality. For example, "abc" and "ABC" are
            // different devices.
            return (obj is DeviceId other) && (Id == other.Id);
        }

        public override int GetHashCode()
        {
            // Only Id feeds the hash, which keeps it consistent with Equals. A null Id hashes as 0
            // plus the constant.
            return 2108858624 + EqualityComparer<string>.Default.GetHashCode(Id);
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }

    internal class DeviceIdConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Any string, including an empty one, becomes a DeviceId. Every other source type goes to
        /// the base TypeConverter, which throws NotSupportedException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string stringValue)
            {
                return new DeviceId(stringValue);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
