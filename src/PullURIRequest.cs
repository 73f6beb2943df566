/*
 * XML shape of an incoming pull request: a DocDetails element and an integer txn attribute on the
 * PullURIRequest root, serialized in the issuer schema namespace.
 */
using System.IO;
using System.Xml.Serialization;

namespace TalraFen
{
    [XmlRoot(ElementName = "PullURIRequest")]
    public class PullURIRequest
    {
        [XmlElement(ElementName = "DocDetails")]
        public DocDetails DocDetails
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "txn")]
        public int Txn
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the request serialized back to XML text, with that namespace as the default,
        /// instead of the type name.
        /// </summary>
        public override string ToString()
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                new XmlSerializer(typeof(PullURIRequest), "https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest").Serialize(stringWriter, this);
                return stringWriter.ToString();
            }
        }
    }
}
