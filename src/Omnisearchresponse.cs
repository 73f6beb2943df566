/*
 * Shapes the search service's JSON reply for JavaScriptSerializer. omnisearchres walks each search
 * hit and its DataClassParam id-value pairs to decide which documents to download.
 */
using System.Collections.Generic;

namespace TalraFen
{
    public class DataClassParam
    {
        /// <summary>
        /// Both values are compared as plain strings in omnisearchres, so "16", "527" and "2" must
        /// match the JSON text exactly.
        /// </summary>
        public string DocSearchParamId { get; set; }
        public string Value { get; set; }
    }

    public class Error
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class Omnisearchresponse
    {
        public List<SearchResponse> SearchResponse { get; set; }
        public string CategoryId { get; set; }
        public string DocumentId { get; set; }
        public string ReferenceId { get; set; }
    }

    public class SearchResponse
    {
        public string GlobalId { get; set; }
        public string OmniDocImageIndex { get; set; }
        public string OmniDocIndex { get; set; }
        public string VID { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public string UploadedDate { get; set; }
        public List<DataClassParam> DataClassParam { get; set; }
        public List<Error> Error { get; set; }
    }
}
