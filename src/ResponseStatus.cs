/*
 * XML ResponseStatus element with integer Status and ts timestamp attributes and an integer as
 * element text, as in <ResponseStatus Status="0" ts="...">0</ResponseStatus>.
 */
using System;
using System.Xml.Serialization;

namespace TalraFen
{
    [XmlRoot(ElementName = "ResponseStatus")]
    public class ResponseStatus
    {
        [XmlAttribute(AttributeName = "Status")]
        public int Status
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "ts")]
        public DateTime Ts
        {
            get;
            set;
        }

        [XmlText]
        public int Text
        {
            get;
            set;
        }
    }
}
