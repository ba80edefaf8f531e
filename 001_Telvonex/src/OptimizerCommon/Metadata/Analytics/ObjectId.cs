/*
 * Identifies a tracked object by an integer read from the ObjectId attribute, with value equality
 * on that integer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ObjectId
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int Id { get; set; }

        /// <summary>
        /// EqualityComparer.Default passes to Equals, so two nulls compare equal and a null never
        /// equals an instance.
        /// </summary>
        public static bool operator ==(ObjectId left, ObjectId right)
        {
            return EqualityComparer<ObjectId>.Default.Equals(left, right);
        }

        public static bool operator !=(ObjectId left, ObjectId right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Only another ObjectId with the same Id is equal, so lists of ids can be compared and
        /// searched by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ObjectId id &&
                   Id == id.Id;
        }

        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }

        /// <summary>
        /// Prints the bare number, for example 42.
        /// </summary>
        public override string ToString()
        {
            return this.Id.ToString();
        }
    }
}
