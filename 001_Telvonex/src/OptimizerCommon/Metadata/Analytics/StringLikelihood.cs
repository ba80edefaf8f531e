/*
 * Holds a text value with a likelihood and maps the text to a member of the enum type T.
 */
using System;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class StringLikelihood<T>
    {
        [XmlText]
        public string Text
        {
            get;
            set;
        }

        [XmlIgnore]
        public T Name
        {
            get
            {
                var values = Enum.GetValues(typeof(T));
                foreach (var value in values)
                {
                    if (value.ToString() == Text)
                    {
                        return (T)value;
                    }
                }

                return (T)values.GetValue(0);
            }
        }

        [XmlAttribute(AttributeName = "Likelihood")]
        public float Likelihood
        {
            get;
            set;
        }
    }
}
