/*
 * Turns the search service's JSON reply into the PullURI XML reply. omnisearchres deserializes the
 * hits and scans each hit's DataClassParam entries for the rule that matches the requested
 * doctype. It hands the first qualifying hit to AddDocDetails, which calls the download service
 * and appends the base64 content to the shared PullURIResponse. After the scan, the object is
 * serialized to UTF-8 XML with a fixed declaration in front.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace TalraFen
{
    public class ResponseMapping
    {
        /// <summary>
        /// Any exception here, including one from the download call, propagates to PUlluri, which
        /// turns it into a 500 reply.
        /// </summary>
        public string omnisearchres(string omnisearchres, int txn, string doctype)
        {
            string OMNIresitem = string.Empty;
            try
            {
                Omnisearchresponse respitem = new JavaScriptSerializer().Deserialize<Omnisearchresponse>(omnisearchres);
                string globalid = string.Empty;
                string docimgidx = string.Empty;
                string omnidocgamt = string.Empty;
                string filename = string.Empty;
                string oimDoctype = string.Empty;
                // The download endpoint comes from the OmniDocsDownloadUri app setting, and the
                // built-in address is used when the key is absent.
                string downloadurl = ConfigurationManager.AppSettings["OmniDocsDownloadUri"] ?? "https://docsutility.insurer.example/OmniDocsUploadAPI/Service.svc/OmniDocsDownloadAPI";
                APIRequest apiRequest = new APIRequest();
                string response = string.Empty;
                string json = string.Empty;
                PullURIResponse pullURIResponse = new PullURIResponse();
                string txn1 = docimgidx.ToString();
                string URI = string.Empty;
                pullURIResponse.DocDetails = new List<DocDetails>();
                string DataContent = string.Empty;
                pullURIResponse.ResponseStatus = new ResponseStatus();
                pullURIResponse.Xmlns = "https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest";
                // ry and rp act as once-only flags. After the first INEND or PODOC match they
                // become "0", so at most one hit per doctype is downloaded even when later hits
                // also match.
                string ry = "1";
                string rp = "1";


                foreach (var item in respitem.SearchResponse)
                {
                    foreach (var dataClassParam in item.DataClassParam)

                    {
                        // INEND selects a hit whose DataClassParam list contains id "16" with
                        // value "527". For example, hit A (16=100) is skipped, and hit B (16=527
                        // listed twice) is downloaded only once.
                        if (doctype == "INEND" && ry == "1")
                        {
                            if (dataClassParam.DocSearchParamId == "16" && dataClassParam.Value == "527" && ry == "1")
                            {
                                AddDocDetails(item, downloadurl, apiRequest, pullURIResponse, doctype);
                                ry = "0";
                            }
                        }

                        if (doctype == "PODOC" && rp == "1")
                        {
                            // PODOC takes the first hit that has any id "2" entry and whose
                            // FileName contains "PS", checked case-sensitively. So "PS_01.pdf"
                            // matches but "ps_01.pdf" does not.
                            if (dataClassParam.DocSearchParamId == "2" && item.FileName.Contains("PS"))
                            {
                                AddDocDetails(item, downloadurl, apiRequest, pullURIResponse, doctype);
                                rp = "0";
                            }
                        }

                    }
                }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PullURIResponse));
            using (MemoryStream stringwriter = new System.IO.MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = true,
                    OmitXmlDeclaration = true,
                    NamespaceHandling = NamespaceHandling.OmitDuplicates
                };

                using (XmlWriter stringWriter = XmlWriter.Create(stringwriter, settings))
                {
                    var namespaces = new XmlSerializerNamespaces();
                    namespaces.Add("", pullURIResponse.Xmlns);
                    xmlSerializer.Serialize(stringWriter, pullURIResponse, namespaces);
                }
                // Rewinds the stream; without this, ReadToEnd starts at the end and returns an
                // empty string.
                stringwriter.Position = 0;
                using (StreamReader reader = new StreamReader(stringwriter, Encoding.UTF8))
                {
                    string result = reader.ReadToEnd();
                    var xmlText = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + result;
                    var originalText = "<PullURIResponse>";
                    var newText = "<PullURIResponse xmlns=\"https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest\">";
                    // Only a root tag with no attributes matches this exact string, so a root that
                    // already carries xmlns is left unchanged.
                    xmlText = xmlText.Replace(originalText, newText);
                    OMNIresitem = xmlText;
                }
            }
            }
            catch (Exception)

            {
                throw;
            }
            return OMNIresitem;
        }

        /// <summary>
        /// Builds a download request for one search hit and posts it. For each entry in the reply,
        /// it adds a DocDetails when ByteArray is non-empty, or sets a failed status when it is
        /// empty.
        /// </summary>
        private void AddDocDetails(SearchResponse document, string downloadurl, APIRequest apiRequest, PullURIResponse pullURIResponse, string doctype)
        {
            string globalid = document.GlobalId;
            string docimgidx = document.OmniDocImageIndex;
            string filename = document.FileName;
            string txn1 = docimgidx.ToString();
            string response = string.Empty;
            string json = @"{""DownloadRequest"": [ { ""GlobalId"": ""9EE29F091DCF44D082EE56FC"", ""OmniDocImageIndex"": ""9686667"",""FileName"": ""add 3.pdf"" } ], ""Identifier"": ""ByteArray"", ""SourceSystemName"": ""BaNCS"" } ";
            JavaScriptSerializer valueSerializer = new JavaScriptSerializer();
            // Each quoted literal in the template, quotes included, is swapped for the
            // JSON-serialized hit value. Quotes or backslashes in a file name therefore stay valid
            // JSON, and a null value becomes "".
            json = json.Replace("\"9EE29F091DCF44D082EE56FC\"", valueSerializer.Serialize(globalid ?? string.Empty));
            json = json.Replace("\"9686667\"", valueSerializer.Serialize(docimgidx ?? string.Empty));
            json = json.Replace("\"add 3.pdf\"", valueSerializer.Serialize(filename ?? string.Empty));
            apiRequest.CallSearchRequestAPI(downloadurl, json, ref response);
            response = response.Replace(@"200_", "");
            // MaxJsonLength is raised because the reply carries whole files as base64, which can
            // exceed JavaScriptSerializer's default length limit.
            omnidownload item = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue }.Deserialize<omnidownload>(response);
           if (item != null && item.DownloadResponse != null && item.DownloadResponse.Any())
           {
             foreach (var downloadResponse in item.DownloadResponse)
             {
                string imgbase64 = downloadResponse.ByteArray;
                if (!string.IsNullOrEmpty(imgbase64))
                {
                   DocDetails docDetails = new DocDetails();
                   docDetails.DataContent = "<![CDATA[" + imgbase64 + "]]>";
                   docDetails.DocContent = imgbase64;
                   // The URI joins doctype and the image index; for example, doctype PODOC with
                   // index 12345 gives com.healthinsurance.insurer-PODOC-12345.
                   docDetails.URI = "com.healthinsurance.insurer-" + doctype + "-" + txn1;
                   // ResponseStatus is replaced for every entry, so the last entry decides it.
                   // With two entries, content then empty, one DocDetails is kept but Status ends
                   // as 0.
                   pullURIResponse.ResponseStatus = new ResponseStatus();
                   pullURIResponse.ResponseStatus.Status = 1;
                   pullURIResponse.ResponseStatus.Ts = DateTime.Now;
                   pullURIResponse.ResponseStatus.Text = 1;
                   pullURIResponse.DocDetails.Add(docDetails);
                  }
                  else
                  {
                    pullURIResponse.ResponseStatus = new ResponseStatus();
                    pullURIResponse.ResponseStatus.Status = 0;
                    pullURIResponse.ResponseStatus.Ts = DateTime.Now;
                    pullURIResponse.ResponseStatus.Text = 0;
                   }

                }
          }


        }
    }
}
