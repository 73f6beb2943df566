/*
 * Exercises APIRequest's HTTP helpers against a listener in the same process. The tests check each
 * call's true or false result, the text it hands back through its ref argument, the headers and
 * body it sends, and what it reports when the server errors or is gone. xUnit builds a fresh
 * instance per test, so each test gets its own listener on the same port and Dispose frees it.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace TalraFen.Tests
{
    // A local server on the SubmitProxy setting's port (tests/App.config): "/fail" answers 500 with an
    // error body, any other request 200 with "answer"; it keeps what the last request carried.
    public class APIRequestTests : IDisposable
    {
        private const string Server = "http://localhost:8093/";
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The server thread writes these before it sends its response, so once a call has returned
        /// they hold that call's request.
        /// </summary>
        private string requestUrl;
        private string requestBody;
        private NameValueCollection requestHeaders;

        public APIRequestTests()
        {
            // The + wildcard accepts any Host header, so a proxied request naming another host
            // still lands here.
            listener.Prefixes.Add("http://+:8093/");
            listener.Start();
            // One connection to this server at a time, so a call that holds its connection makes the next one time out.
            ServicePointManager.FindServicePoint(new Uri(Server)).ConnectionLimit = 1;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                // The loop ends only when GetContext throws after Close, and the catch below
                // absorbs that.
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    {
                        requestBody = reader.ReadToEnd();
                    }
                    requestUrl = context.Request.RawUrl;
                    requestHeaders = context.Request.Headers;
                    // AbsolutePath ignores any query string, so only the path decides the error
                    // reply.
                    bool fail = context.Request.Url.AbsolutePath == "/fail";
                    byte[] body = Encoding.UTF8.GetBytes(fail ? "server error" : "answer");
                    context.Response.StatusCode = fail ? 500 : 200;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public void SuccessfulCallsReturnTrueAndTheBody()
        {
            APIRequest api = new APIRequest();
            string response = null;

            Assert.True(api.CallAPI(Server + "get", ref response));
            Assert.Equal("answer", response);
            Assert.True(api.callgetApi(Server + "get", ref response));
            Assert.Equal("answer", response);

            Assert.True(api.CallPostAPI(Server + "post", "{\"a\":\"é\"}", ref response));
            Assert.Equal("answer", response);
            // The server reads the body as UTF-8, so an exact match shows the é went out UTF-8
            // encoded.
            Assert.Equal("{\"a\":\"é\"}", requestBody);
            Assert.Equal("application/json", requestHeaders["Content-Type"]);

            Assert.True(api.CallSearchRequestAPI(Server + "search", "{}", ref response));
            Assert.Equal("answer", response);
            // The two search variants differ in the Password header value they send.
            Assert.Equal("<password-hash>", requestHeaders["Password"]);
            Assert.True(api.CallSearchRequestAPI1(Server + "search", "{}", ref response));
            Assert.Equal("answer", response);
            Assert.Equal("<password>", requestHeaders["Password"]);
            // With the connection limit of one, this call only succeeds if the earlier calls
            // released their connections.
            Assert.True(api.CallAPI(Server + "get", ref response));
        }

        [Fact]
        public void ErrorStatusGivesFalseAndTheErrorBodyButOnlyTheMessageForCallgetApi()
        {
            APIRequest api = new APIRequest();
            string response = null;

            Assert.False(api.CallAPI(Server + "fail", ref response));
            Assert.Equal("server error", response);
            Assert.False(api.CallPostAPI(Server + "fail", "{}", ref response));
            Assert.Equal("server error", response);
            // Unlike the other two methods, callgetApi returns a message that mentions the 500
            // status instead of the server's body.
            Assert.False(api.callgetApi(Server + "fail", ref response));
            Assert.Contains("500", response);
            Assert.NotEqual("server error", response);
        }

        [Fact]
        public void NoServerGivesFalseAndTheExceptionMessage()
        {
            // Closing first leaves nothing listening on the port, so every call fails to connect.
            listener.Close();
            APIRequest api = new APIRequest();
            string response = null;

            Assert.False(api.CallAPI(Server + "get", ref response));
            string message = response;
            Assert.False(string.IsNullOrEmpty(message));
            Assert.False(api.CallPostAPI(Server + "post", "{}", ref response));
            // Both methods report the same failure with the same text.
            Assert.Equal(message, response);
        }

        [Fact]
        public void CallSubmitApiGoesThroughTheProxyThatTheSettingNames()
        {
            string response = null;

            // The .invalid host cannot resolve, so a true result means the request reached this
            // server acting as proxy.
            Assert.True(new APIRequest().CallSubmitAPI("http://submit.invalid/submit", "plain text", ref response));

            Assert.Equal("answer", response);
            // A request sent through a proxy carries the full URL, which RawUrl keeps.
            Assert.Equal("http://submit.invalid/submit", requestUrl);
            Assert.Equal("<auth-token>", requestHeaders["X-Auth-Token"]);
            Assert.Equal("ALNOREX", requestHeaders["X-Client-Platform"]);
            Assert.Equal("text/plain", requestHeaders["Content-Type"]);
            Assert.Equal("plain text", requestBody);
            // A plain call made afterwards must still get through under the one-connection limit.
            Assert.True(new APIRequest().CallAPI(Server + "get", ref response));
        }
    }
}
