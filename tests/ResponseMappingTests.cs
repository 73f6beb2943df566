/*
 * Checks that omnisearchres, given a search answer that neither the INEND rule nor the PODOC rule
 * accepts, answers Status 0 with no DocDetails.
 */
using Xunit;

namespace TalraFen.Tests
{
    public class ResponseMappingTests
    {
        [Fact]
        public void SearchAnswerMatchingNeitherRuleAnswersStatusZeroWithoutDocDetails()
        {
            // One document with policy P123 and value 100 for parameter 16.
            string search = @"{""SearchResponse"":[{""GlobalId"":""G1"",""OmniDocImageIndex"":""11"",""FileName"":""claim.pdf"",
                ""DataClassParam"":[{""DocSearchParamId"":""16"",""Value"":""100""},{""DocSearchParamId"":""2"",""Value"":""P123""}]}]}";

            foreach (string doctype in new[] { "INEND", "PODOC" })
            {
                string xml = new ResponseMapping().omnisearchres(search, 42, doctype);

                Assert.Contains("<PullURIResponse xmlns=\"https://www.digitallocker.gov.in/schema/issuer/v1/pullurirequest\">", xml);
                // The pattern accepts any ts value and requires 0 as the element text.
                Assert.Matches("<ResponseStatus Status=\"0\" ts=\"[^\"]*\">0</ResponseStatus>", xml);
                Assert.DoesNotContain("<DocDetails>", xml);
            }
        }
    }
}
