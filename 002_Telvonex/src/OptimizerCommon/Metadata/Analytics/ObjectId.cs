/*
 * Wraps an object id with value equality: two instances with the same Id compare equal and hash
 * alike, so they work as dictionary keys and in Contains.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    [Localizable(false)]
    public class ObjectId
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int Id { get; set; }

        public static bool operator ==(ObjectId left, ObjectId right)
        {
            // Uses the default comparer rather than ==, which would recurse into this operator; it
            // treats two nulls as equal and one null as unequal, then calls Equals.
            return EqualityComparer<ObjectId>.Default.Equals(left, right);
        }

        public static bool operator !=(ObjectId left, ObjectId right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId id &&
                   Id == id.Id;
        }

        public override int GetHashCode()
        {
            // Depends only on Id, in line with Equals.
            return 2108858624 + Id.GetHashCode();
        }

        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
