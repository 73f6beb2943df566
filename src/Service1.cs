/*
 * Exposes the PullURI POST endpoint. It reads the XML request body, logs it through a stored
 * procedure, searches the document store by the request's policy number, and returns the XML built
 * by ResponseMapping.omnisearchres. logId links the insert log call to the later update, which
 * records either the XML result or the exception message. On failure the status code becomes 500.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace TalraFen
{
    [ServiceContract]
    public interface IService1
    {
        [OperationContract]
        [WebInvoke(UriTemplate = "/PullURI", RequestFormat = WebMessageFormat.Xml
           , ResponseFormat = WebMessageFormat.Json, Method = "POST")]
        Message PUlluri(Message pulluri);
    }

    public class Service1 : IService1
    {
        public Message PUlluri(Message pulluri)
        {
            string oimHeader = string.Empty;
            string Src_Trn_No = string.Empty;
            string Src_Request_Timestamp = string.Empty;
            string Gcfr_Policy_No = string.Empty;
            // The search endpoint comes from the OmniDocsSearchUri app setting, and the built-in
            // address is used when the key is absent.
            string searchuri = ConfigurationManager.AppSettings["OmniDocsSearchUri"] ?? "https://docsutility.insurer.example/OmniDocsUploadAPI/Service.svc/OmniDocsSearchAPI";
            APIRequest apiRequest = new APIRequest();
            string response = string.Empty;
            ResponseMapping responseMapping = new ResponseMapping();
            string outputresult = string.Empty;
            string doctype = string.Empty;
            int txn;
            int logId = 0;
            Hashtable parameters = new Hashtable();
            DAL caller = new DAL();
            try
            {
                // Buffers the message so its body can be read, since a WCF message body can be
                // consumed only once.
                pulluri = pulluri.CreateBufferedCopy(Int32.MaxValue).CreateMessage();
                PullURIRequest pullURIRequest;
                using (XmlDictionaryReader xmlDictionaryReader = pulluri.GetReaderAtBodyContents())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(PullURIRequest), "https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest");
                    XmlWriterSettings settings = new XmlWriterSettings
                    {
                        Encoding = Encoding.UTF8,
                        Indent = true
                    };
                    pullURIRequest = (PullURIRequest)xmlSerializer.Deserialize(xmlDictionaryReader);
                }
                parameters.Clear();
                parameters.Add("@RequestUri", "https://esb.insurer.example/TalraFen/Service1.svc/PullURI");
                parameters.Add("@RequestMessage", pullURIRequest.ToString());

                // A nonzero logId lets the catch block update this log row later.
                logId = caller.execute_sprc_with_return("sp_TPA_InsertServiceLog", parameters);
                txn = pullURIRequest.Txn;
                oimHeader = pullURIRequest.DocDetails.DigiLockerId;
                // Uses the dd/MM/yyyy HH:mm:ss layout, the same as the date text it replaces in
                // the search template.
                Src_Request_Timestamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                Gcfr_Policy_No = pullURIRequest.DocDetails.PolicyNumber;
                doctype = pullURIRequest.DocDetails.DocType;
                string jsonsrch = @"{ ""Metadata"": { ""Sender"": { ""LogicalID"": ""BaNCS"", ""TaskID"": ""SearchDocument"", ""ReferenceID"": ""ABCDEFGHIJ"", ""CreationDateTime"": ""14/02/2024 17:59:19"", ""TODID"": ""365831033414022024"" } }, ""SearchRequest"": [ { ""CategoryID"": ""1003"", ""DocumentID"": """", ""ReferenceID"": """", ""FileName"": """", ""Description"": """", ""DataClassParam"": [ { ""DocSearchParamId"": ""2"", ""Value"": ""ABCDEFGHIJ"" } ] } ], ""SourceSystemName"": ""BaNCS"", ""SearchOperator"": ""AND"" }";
                // Replace hits both quoted ABCDEFGHIJ literals, so the policy number fills
                // ReferenceID and the id "2" value. JSON-serializing it escapes quotes, and null
                // becomes "".
                jsonsrch = jsonsrch.Replace("\"ABCDEFGHIJ\"", new JavaScriptSerializer().Serialize(Gcfr_Policy_No ?? string.Empty));
                jsonsrch = jsonsrch.Replace("14/02/2024 17:59:19", Src_Request_Timestamp);
                apiRequest.CallSearchRequestAPI(searchuri, jsonsrch, ref response);
                response = response.Replace(@"200_", "");
                // Any exception from the mapping skips the success log update and goes to the
                // catch.
                outputresult = responseMapping.omnisearchres(response, txn, doctype);
                parameters.Clear();
                parameters.Add("@Id", logId);
                parameters.Add("@ResMessage", outputresult);
                caller.execute_sprc("SP_UpdateLogs", parameters);
            }
            catch (Exception e)
            {
                // outputresult is still empty unless the failure came from the final log update,
                // so the 500 reply usually has an empty body.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                // Zero means the request log was never written, so there is no row to update.
                if (logId != 0)
                {
                    parameters.Clear();
                    parameters.Add("@Id", logId);
                    parameters.Add("@ResMessage", e.Message);
                    caller.execute_sprc("SP_UpdateLogs", parameters);
                }
            }
            // The raw Message carries outputresult as UTF-8 text with an application/xml content
            // type.
            Message result = WebOperationContext.Current.CreateTextResponse(outputresult, "application/xml", Encoding.UTF8);
            return result;
        }
    }
}
