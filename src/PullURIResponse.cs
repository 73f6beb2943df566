/*
 * Root of the XML that the PullURI operation returns. omnisearchres creates it, AddDocDetails
 * appends documents and sets ResponseStatus, and XmlSerializer turns it into the reply text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalraFen
{
    [XmlRoot(ElementName = "PullURIResponse")]
    public class PullURIResponse
    {
        [XmlElement(ElementName = "ResponseStatus")]
        public ResponseStatus ResponseStatus
        {
            get;
            set;
        }
        [XmlElement(ElementName = "DocDetails")]
        public List<DocDetails> DocDetails
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns
        {
            get;
            set;
        }

        /// <summary>
        /// omnisearchres leaves this null, so no text node is written under the root.
        /// </summary>
        [XmlText]
        public string Text
        {
            get;
            set;
        }
    }
}
