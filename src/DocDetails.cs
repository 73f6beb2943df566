/*
 * Defines the per-document XML element used in pull responses. AddDocDetails in ResponseMapping
 * fills URI, DocContent and DataContent, and PullURIResponse serializes the resulting list as
 * repeated DocDetails elements.
 */
using System.Xml.Serialization;

namespace TalraFen
{
    [XmlRoot(ElementName = "DocDetails")]
    public class DocDetails
    {
        [XmlElement(ElementName = "DocType")]
        public string DocType
        {
            get;
            set;
        }

        [XmlElement(ElementName = "DigiLockerId")]
        public string DigiLockerId
        {
            get;
            set;
        }

        [XmlElement(ElementName = "PolicyNumber")]
        public string PolicyNumber
        {
            get;
            set;
        }

        [XmlElement(ElementName = "URI")]
        public string URI
        {
            get;
            set;
        }

        [XmlElement(ElementName = "DocContent")]
        public string DocContent
        {
            get;
            set;
        }
        /// <summary>
        /// DataContent holds the same base64 text as DocContent, with CDATA marker text wrapped
        /// around it by AddDocDetails.
        /// </summary>
        [XmlElement(ElementName = "DataContent")]
        public string DataContent
        {
            get;
            set;
        }
    }
}
