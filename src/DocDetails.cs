using System.Xml.Serialization;

namespace TalraFen
{
    [XmlRoot(ElementName = "DocDetails")]
    public class DocDetails
    {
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
        [XmlElement(ElementName = "DataContent")]
        public string DataContent
        {
            get;
            set;
        }
    }
}
