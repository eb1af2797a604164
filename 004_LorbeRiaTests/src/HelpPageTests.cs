/*
 * Checks the generated API help pages, fetched without a token: the index lists routes of both API
 * versions and links each one to a detail page, a detail page describes body parameters and media
 * types, and an unknown route id still returns status 200 with error text in the page body.
 */
using System.Net;
using Xunit;

namespace LorbeRia.Tests
{
    public class HelpPageTests : ApiTestBase
    {
        [Fact]
        public void HelpPagesListTheRoutesAndDescribeEach()
        {
            Reply index = Get("Help", null);
            Assert.Equal(HttpStatusCode.OK, index.Status);
            Assert.Contains("api/v1/customer/add", index.Text);
            Assert.Contains("api/v2/transaction/bulk/save", index.Text);
            // Detail links start with the HTTP method and turn the route's slashes into dashes.
            Assert.Contains("Help/Api/POST-api-v1-customer-add", index.Text);

            Reply api = Get("Help/Api/POST-api-v1-customer-add", null);
            Assert.Equal(HttpStatusCode.OK, api.Status);
            Assert.Contains("Body Parameters", api.Text);
            Assert.Contains("surname", api.Text);
            Assert.Contains("application/bson", api.Text);
            Assert.Contains("Binary JSON content. See http://bsonspec.org for details.", api.Text);

            Reply unknown = Get("Help/Api/GET-api-v9-nothing", null);
            Assert.Equal(HttpStatusCode.OK, unknown.Status);
            Assert.Contains("An error occurred while processing your request.", unknown.Text);
        }
    }
}
