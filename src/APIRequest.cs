/*
 * Sends HTTP GET and POST requests with HttpWebRequest and reports each outcome as a bool, with
 * the response body or error text passed back through a ref string. The methods share no state,
 * and each one builds, sends and disposes its own request. POST methods write the body as UTF-8
 * first, and then every method reads the whole response. When a WebException carries a server
 * response, most methods return that error body with false; otherwise they return the exception
 * message. Callers must check the return value, because responseXML may hold a success body, an
 * error body or an exception message.
 */
using System;
using System.Text;
using System.Configuration;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace TalraFen
{
    public class APIRequest
    {
        /// <summary>
        /// Sends a GET request with no body and returns true only when GetResponse succeeds;
        /// responseXML is always assigned on every path.
        /// </summary>
        public bool CallAPI(string url, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                httpWebRequest.ContentType = "application/json";
                // The timeout is in milliseconds: 100000 is 100 seconds for GetResponse to get a
                // reply.
                httpWebRequest.Timeout = 100000;
                // A null Proxy makes the request bypass any default or system proxy and connect
                // straight to the URL's host.
                httpWebRequest.Proxy = null;
                httpWebRequest.UserAgent = "PostmanRuntime/7.29.0";
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;

                try
                {
                    // HttpWebRequest throws WebException for error status codes such as 404 or
                    // 500, so this block runs only for a response the library treats as success.
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        responseXML = result;
                    }

                    return true;

                }
                catch (WebException e)
                {
                    // Response is non-null when the server actually replied, for example with a
                    // 500 status, so its body can still be read.
                    var resp = e.Response as HttpWebResponse;

                    if (resp != null)
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            var result = stream.ReadToEnd();
                            responseXML = result;
                        }
                    }
                    else
                    {
                        // No response exists for failures such as timeouts, refused connections or
                        // unresolved host names, so only the exception text is available.
                        responseXML = e.Message;
                    }

                    // Returns false even when an error body was read, so callers can tell a server
                    // error from a success that has the same text.
                    return false;
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner try, such as a malformed URL rejected by
                // WebRequest.Create.
                responseXML = e.Message;
                return false;
            }
        } 
        /// <summary>
        /// POSTs requestXML as a UTF-8 body with a three-minute timeout. A null requestXML makes
        /// GetByteCount throw, and the outer catch turns that into false plus the exception
        /// message.
        /// </summary>
        public bool CallPostAPI(string url, string requestXML, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.ContentType = "application/json";
                // ContentLength counts encoded bytes, not characters: "é" is one char but two
                // UTF-8 bytes, so the length is 2. It must match the bytes written below, or the
                // request fails.
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(requestXML);
                // 180000 ms is 180 seconds, longer than the 100 seconds used by CallAPI.
                httpWebRequest.Timeout = 180000;
                // GetRequestStream opens the connection outside the inner try. A WebException
                // here, such as a refused connection, reaches the outer catch, so responseXML gets
                // only the message and never a server body.
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    if (stream == null)
                        return false;

                    byte[] bodyBytes;
                    // Encodes with the same UTF8 encoding used for ContentLength, so the written
                    // length equals the declared length.
                    bodyBytes = Encoding.UTF8.GetBytes(requestXML);
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                    stream.Close();
                }

                try
                {
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        responseXML = result;
                    }

                    // A body that was written but got an error status still ends in the inner
                    // catch, not here.
                    return true;

                }
                catch (WebException e)
                {
                    var resp = e.Response as HttpWebResponse;

                    if (resp != null)
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            var result = stream.ReadToEnd();
                            responseXML = result;
                        }
                    }
                    else
                    {
                        responseXML = e.Message;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                responseXML = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Sends a plain-text body with token headers through a proxy, rather than the direct
        /// connection used by the other methods.
        /// </summary>
        public bool CallSubmitAPI(string url, string requestXML, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                // These header values are fixed in code, so every call sends the same token and
                // platform name whatever the URL.
                httpWebRequest.Headers.Add("X-Auth-Token","<auth-token>");
                httpWebRequest.Headers.Add("X-Client-Platform","ALNOREX");
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.ContentType = "text/plain";
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(requestXML);
                httpWebRequest.Timeout = 180000;
                // The proxy address comes from the SubmitProxy app setting. When that key is
                // absent, the indexer returns null and the literal fallback address is used
                // instead.
                httpWebRequest.Proxy = new WebProxy(ConfigurationManager.AppSettings["SubmitProxy"] ?? "http://203.0.113.88:80");
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    // Reaching this return skips the response read and leaves responseXML
                    // unchanged from the caller's value.
                    if (stream == null)
                        return false;

                    byte[] bodyBytes;
                    bodyBytes = Encoding.UTF8.GetBytes(requestXML);
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                    stream.Close();
                }

                try
                {
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        responseXML = result;
                    }

                    return true;

                }
                catch (WebException e)
                {
                    var resp = e.Response as HttpWebResponse;

                    if (resp != null)
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            var result = stream.ReadToEnd();
                            responseXML = result;
                        }
                    }
                    else
                    {
                        responseXML = e.Message;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                responseXML = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Works like CallPostAPI but adds fixed Username and Password headers. These headers are
        /// sent on every request, whatever the URL.
        /// </summary>
        public bool CallSearchRequestAPI(string url, string requestXML, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.Headers.Add("Username", "<username>");
                httpWebRequest.Headers.Add("Password", "<password-hash>");
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(requestXML);
                // Same 180-second limit as the other POST methods, covering both the connection
                // and GetResponse.
                httpWebRequest.Timeout = 180000;
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    if (stream == null)
                        return false;

                    byte[] bodyBytes;
                    bodyBytes = Encoding.UTF8.GetBytes(requestXML);
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                    stream.Close();
                }

                try
                {
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        responseXML = result;
                    }

                    return true;

                }
                catch (WebException e)
                {
                    var resp = e.Response as HttpWebResponse;

                    // An authentication rejection from the server would arrive here with a
                    // response, so its body, not the exception text, is returned.
                    if (resp != null)
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            var result = stream.ReadToEnd();
                            responseXML = result;
                        }
                    }
                    else
                    {
                        responseXML = e.Message;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                responseXML = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Matches CallSearchRequestAPI line for line except for the value sent in the Password
        /// header.
        /// </summary>
        public bool CallSearchRequestAPI1(string url, string requestXML, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.Headers.Add("Username", "<username>");
                httpWebRequest.Headers.Add("Password", "<password>");
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(requestXML);
                httpWebRequest.Timeout = 180000;
                // As in the other POST methods, a connection failure here skips the inner catch
                // and yields only the exception message.
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    if (stream == null)
                        return false;

                    byte[] bodyBytes;
                    bodyBytes = Encoding.UTF8.GetBytes(requestXML);
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                    stream.Close();
                }

                try
                {
                    using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        responseXML = result;
                    }

                    return true;

                }
                catch (WebException e)
                {
                    var resp = e.Response as HttpWebResponse;

                    if (resp != null)
                    {
                        using (var stream = new StreamReader(resp.GetResponseStream()))
                        {
                            var result = stream.ReadToEnd();
                            responseXML = result;
                        }
                    }
                    else
                    {
                        responseXML = e.Message;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                responseXML = e.Message;
                return false;
            }
        }



        /// <summary>
        /// Sends a plain GET with no content type, proxy or timeout setting, so the HttpWebRequest
        /// defaults apply, including a 100-second timeout. Its single catch also handles
        /// WebException, so an error status returns the exception message, not the server's error
        /// body.
        /// </summary>
        public bool callgetApi(string url, ref string responseXML)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                using (var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // Decodes the response explicitly as UTF-8, whereas the other methods rely on
                    // StreamReader's default encoding detection.
                    using (var responseStream = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var output = responseStream.ReadToEnd();
                        responseXML = output;
                    }
                }
                return true;
            }
            catch (Exception je)
            {
                // The same catch handles malformed URLs, network failures and HTTP error statuses,
                // so callers get no response body for any failure.
                responseXML = je.Message;
                return false;
            }
        }
    }
}
