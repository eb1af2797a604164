/*
 * Smoke tests for the hosted site and the request-token check: the home page renders, customer
 * account types are read from the database by id, and v1 calls without the token header or with a
 * wrong value are refused with 400 and a message for each case.
 */
using System.Net;
using Xunit;

namespace LorbeRia.Tests
{
    public class HostingTests : ApiTestBase
    {
        [Fact]
        public void HomePageShowsItsTitle()
        {
            Reply reply = Get("");
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            Assert.Contains("Home Page", reply.Text);
        }

        [Fact]
        public void CustomerAccountTypesAreReadFromTheDatabase()
        {
            // A successful lookup here is reported as 302 Found, not 200; an id with no row gives
            // 404 and a message instead of an empty body.
            Reply individual = Get("api/v1/customeraccounttype/1");
            Assert.Equal(HttpStatusCode.Found, individual.Status);
            Assert.Equal("Individual", (string)individual.Json["ts_Banking_CustomerAccountType"]["AccountType"]);

            Reply corporate = Get("api/v1/customeraccounttype/2");
            Assert.Equal(HttpStatusCode.Found, corporate.Status);
            Assert.Equal("Corporate", (string)corporate.Json["ts_Banking_CustomerAccountType"]["AccountType"]);

            Reply unknown = Get("api/v1/customeraccounttype/999");
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
            Assert.Equal("No record found", unknown.Message);
        }

        [Fact]
        public void TokenCheckRefusesMissingAndWrongTokens()
        {
            // Passing null as the token sends no header. A wrong value gets a different message,
            // so the two cases can be told apart.
            Reply missing = Get("api/v1/customeraccounttype/2", null);
            Assert.Equal(HttpStatusCode.BadRequest, missing.Status);
            Assert.Equal("Invalid request, your request must include " + TokenHeader, missing.Message);

            Reply wrong = Get("api/v1/customeraccounttype/2", "not-the-token");
            Assert.Equal(HttpStatusCode.BadRequest, wrong.Status);
            Assert.Equal("Invalid request token value detected in request", wrong.Message);
        }
    }
}
