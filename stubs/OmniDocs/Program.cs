// Stand-in for the OmniDocs document API that TalraFen calls: serves its search and download calls
// from a folder of documents listed in the folder's index.json.
// Start: mono OmniDocs.exe <prefix, e.g. http://localhost:8090/> <folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace OmniDocs
{
    public class DataClassParam
    {
        public string DocSearchParamId { get; set; }
        public string Value { get; set; }
    }

    public class Document
    {
        public string GlobalId { get; set; }
        public string OmniDocImageIndex { get; set; }
        public string FileName { get; set; }
        public string CategoryID { get; set; }
        public List<DataClassParam> DataClassParam { get; set; }
        public string File { get; set; }
    }

    public class Request
    {
        public List<Document> SearchRequest { get; set; }
        public List<Document> DownloadRequest { get; set; }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Console.WriteLine("OmniDocs stand-in listening at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string folder)
        {
            List<Document> index = new JavaScriptSerializer().Deserialize<List<Document>>(System.IO.File.ReadAllText(Path.Combine(folder, "index.json")));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    Answer(context, index, folder);
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, List<Document> index, string folder)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
            Request request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                request = serializer.Deserialize<Request>(reader.ReadToEnd());
            }
            object answer = null;
            string path = context.Request.Url.AbsolutePath;
            if (path.EndsWith("/OmniDocsSearchAPI") && request?.SearchRequest != null)
            {
                answer = new
                {
                    SearchResponse = index.Where(document => request.SearchRequest.Any(search => search.CategoryID == document.CategoryID
                        && search.DataClassParam.All(wanted => document.DataClassParam.Any(param => param.DocSearchParamId == wanted.DocSearchParamId && param.Value == wanted.Value))))
                        .Select(document => new { document.GlobalId, document.OmniDocImageIndex, document.FileName, document.DataClassParam })
                };
            }
            else if (path.EndsWith("/OmniDocsDownloadAPI") && request?.DownloadRequest != null)
            {
                answer = new
                {
                    DownloadResponse = request.DownloadRequest
                        .Select(wanted => index.FirstOrDefault(document => document.GlobalId == wanted.GlobalId && document.OmniDocImageIndex == wanted.OmniDocImageIndex))
                        .Where(document => document != null)
                        .Select(document => new { ByteArray = Convert.ToBase64String(System.IO.File.ReadAllBytes(Path.Combine(folder, document.File))) })
                };
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            byte[] body = Encoding.UTF8.GetBytes(answer == null ? "" : serializer.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
