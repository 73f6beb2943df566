/*
 * End-to-end tests of the PullURI operation. They start the OmniDocs.Program server over a
 * temporary folder and the Service1 host, post pull requests as XML, and check both the XML answer
 * and the newest ServiceLog row in the configured MySQL database. Both tests open the same base
 * address. xUnit runs the tests of one class one after another, and each test closes its host in
 * finally so the next test can open it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using MySqlConnector;
using Xunit;

namespace TalraFen.Tests
{
    public class PullUriTests
    {
        /// <summary>
        /// Posts a fixed request with txn 42 and policy P123, changing only DocType. UploadString
        /// throws WebException on an error status, and the failure test relies on that.
        /// </summary>
        private static string PullUri(string doctype)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                return client.UploadString(ConfigurationManager.AppSettings["BaseAddress"] + "/PullURI",
                    "<PullURIRequest xmlns=\"https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest\" txn=\"42\"><DocDetails><DocType>" + doctype
                    + "</DocType><DigiLockerId>ab12</DigiLockerId><PolicyNumber>P123</PolicyNumber></DocDetails></PullURIRequest>");
            }
        }

        [Fact]
        public void PullUriAnswersTheMatchingDocumentAndLogsTheCall()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "other.pdf"), "other policy");
            File.WriteAllText(Path.Combine(folder, "PS_schedule.pdf"), "schedule");
            File.WriteAllText(Path.Combine(folder, "endorsement.pdf"), "endorsement");
            // Three documents of category 1003: G0 has policy P999, while G1 and G2 have P123 and
            // differ in the value for parameter 16 (100 for G1, 527 for G2). The asserts expect
            // INEND to pick G2 and PODOC to pick G1, so G0 is left out by its policy even though
            // it shares 527 with G2.
            File.WriteAllText(Path.Combine(folder, "index.json"), @"[
                { ""GlobalId"": ""G0"", ""OmniDocImageIndex"": ""70"", ""FileName"": ""other.pdf"", ""CategoryID"": ""1003"", ""File"": ""other.pdf"",
                  ""DataClassParam"": [ { ""DocSearchParamId"": ""2"", ""Value"": ""P999"" }, { ""DocSearchParamId"": ""16"", ""Value"": ""527"" } ] },
                { ""GlobalId"": ""G1"", ""OmniDocImageIndex"": ""71"", ""FileName"": ""PS_schedule.pdf"", ""CategoryID"": ""1003"", ""File"": ""PS_schedule.pdf"",
                  ""DataClassParam"": [ { ""DocSearchParamId"": ""2"", ""Value"": ""P123"" }, { ""DocSearchParamId"": ""16"", ""Value"": ""100"" } ] },
                { ""GlobalId"": ""G2"", ""OmniDocImageIndex"": ""72"", ""FileName"": ""endorsement.pdf"", ""CategoryID"": ""1003"", ""File"": ""endorsement.pdf"",
                  ""DataClassParam"": [ { ""DocSearchParamId"": ""2"", ""Value"": ""P123"" }, { ""DocSearchParamId"": ""16"", ""Value"": ""527"" } ] }
            ]");
            // GetLeftPart(Authority) keeps the scheme, host and port of the search setting and
            // drops its path. The trailing slash is needed because HttpListener prefixes must end
            // in one.
            HttpListener omniDocs = OmniDocs.Program.Start(new Uri(ConfigurationManager.AppSettings["OmniDocsSearchUri"]).GetLeftPart(UriPartial.Authority) + "/", folder);
            WebServiceHost host = Program.Start();
            try
            {
                string inend = PullUri("INEND");
                // PODOC is requested last so that it is the newest log row read below.
                string podoc = PullUri("PODOC");

                Assert.Contains("<ResponseStatus Status=\"1\"", inend);
                // The URI ends with the chosen document's OmniDocImageIndex: 72 for G2.
                Assert.Contains("<URI>com.healthinsurance.insurer-INEND-72</URI>", inend);
                // DocContent must be the base64 of the file's bytes.
                Assert.Contains("<DocContent>" + Convert.ToBase64String(File.ReadAllBytes(Path.Combine(folder, "endorsement.pdf"))) + "</DocContent>", inend);
                Assert.Contains("<ResponseStatus Status=\"1\"", podoc);
                Assert.Contains("<URI>com.healthinsurance.insurer-PODOC-71</URI>", podoc);
                Assert.Contains("<DocContent>" + Convert.ToBase64String(File.ReadAllBytes(Path.Combine(folder, "PS_schedule.pdf"))) + "</DocContent>", podoc);

                using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["TalraFen"].ConnectionString))
                {
                    connection.Open();
                    using (MySqlDataReader reader = new MySqlCommand("SELECT RequestMessage, ResMessage FROM ServiceLog ORDER BY Id DESC LIMIT 1", connection).ExecuteReader())
                    {
                        Assert.True(reader.Read());
                        Assert.Contains("<DocType>PODOC</DocType>", reader.GetString(0));
                        Assert.Contains("<PolicyNumber>P123</PolicyNumber>", reader.GetString(0));
                        // ResMessage must equal the whole answer the client received.
                        Assert.Equal(podoc, reader.GetString(1));
                    }
                }
            }
            finally
            {
                // Stopping both frees the base address and the server's port for the other test.
                host.Close();
                omniDocs.Stop();
            }
        }

        [Fact]
        public void FailuresAnswer500AndTheLogRowKeepsTheError()
        {
            // No OmniDocs stand-in is started, so the search call fails.
            WebServiceHost host = Program.Start();
            try
            {
                // A 500 reply makes UploadString throw, and the exception's Response still holds
                // the status.
                WebException searchFailed = Assert.Throws<WebException>(() => PullUri("INEND"));
                Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)searchFailed.Response).StatusCode);
                using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["TalraFen"].ConnectionString))
                {
                    connection.Open();
                    string resMessage = (string)new MySqlCommand("SELECT ResMessage FROM ServiceLog ORDER BY Id DESC LIMIT 1", connection).ExecuteScalar();
                    Assert.False(string.IsNullOrEmpty(resMessage));
                    // The log row keeps some text for the failed call, but not a PullURIResponse
                    // document.
                    Assert.DoesNotContain("PullURIResponse", resMessage);
                }

                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                    // A body whose root is not PullURIRequest also gets 500, not a client error
                    // status.
                    WebException notARequest = Assert.Throws<WebException>(() => client.UploadString(ConfigurationManager.AppSettings["BaseAddress"] + "/PullURI", "<Other/>"));
                    Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)notARequest.Response).StatusCode);
                }
            }
            finally
            {
                host.Close();
            }
        }
    }
}
