/*
 * Every test shares one HttpClient, and each request carries the token header unless the test asks
 * for none. Each response is captured whole in a Reply, and error statuses come back as values
 * instead of exceptions. Database access goes straight through MySQL with bound parameters. Tests
 * run one at a time for the whole assembly, because they share one database and some delete entire
 * tables.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorbeRia.Tests
{
    /// <summary>
    /// Calls the API started the README's way and reads or seeds the stand-in database it runs on.
    /// </summary>
    public abstract class ApiTestBase
    {
        protected const string TokenHeader = "ApiToken";
        protected const string TokenValue = "LorbeRiaLocalToken";

        /// <summary>
        /// Redirects are not followed, so a 302 Found reaches the tests unchanged; the listing and
        /// check tests assert Found.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
        {
            // LORBERIA_API_URL overrides the base address, and the paths passed to Send are
            // relative to it.
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("LORBERIA_API_URL") ?? "http://127.0.0.1:8080/")
        };

        protected class Reply
        {
            public HttpStatusCode Status;
            public string Reason;
            public string Text;

            public JToken Json
            {
                // Parses Text again on each access, and throws if the body is not JSON.
                get { return JToken.Parse(Text); }
            }

            public string Message
            {
                // Null when the body has no Message property.
                get { return (string)Json["Message"]; }
            }
        }

        protected static Reply Send(HttpMethod method, string path, object body = null, string token = TokenValue)
        {
            var request = new HttpRequestMessage(method, path);
            // Passing a null token sends no token header at all.
            if (token != null)
            {
                request.Headers.Add(TokenHeader, token);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // Blocks on the async call; a non-success status is returned inside the Reply, not
            // thrown.
            HttpResponseMessage response = client.SendAsync(request).Result;
            return new Reply
            {
                Status = response.StatusCode,
                Reason = response.ReasonPhrase,
                Text = response.Content.ReadAsStringAsync().Result
            };
        }

        protected static Reply Get(string path, string token = TokenValue)
        {
            return Send(HttpMethod.Get, path, null, token);
        }

        protected static Reply Post(string path, object body, string token = TokenValue)
        {
            return Send(HttpMethod.Post, path, body, token);
        }

        protected static string Unique(string prefix)
        {
            // Takes eight hex characters from a GUID formatted without hyphens.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// The four characters that saveCustomer keeps of the last customer's code.
        /// </summary>
        protected static string CodePrefix()
        {
            // "C" plus the first three GUID characters, upper-cased: "Ca1b2c3d4" gives "CA1B".
            return Unique("C").Substring(0, 4).ToUpper();
        }

        /// <summary>
        /// Runs SQL with the values bound as @p0, @p1, ... and returns the first column of the first row.
        /// </summary>
        protected static object Sql(string sql, params object[] values)
        {
            // Uses the connection string with the same name as the Entity Framework context, so
            // these queries hit the database that the test config gives that context.
            string connectionString = ConfigurationManager.ConnectionStrings["BrilaBexFundManagerEntities"].ConnectionString;
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                connection.Open();
                // With several statements, the value comes from the first result set, so an INSERT
                // followed by SELECT LAST_INSERT_ID() returns the new ID; a query with no rows
                // gives null.
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Adds a customer, made last by ID, with a code that saveCustomer can follow; returns its ID.
        /// </summary>
        protected static int SeedCustomer(string code, string bvn = null)
        {
            // Name, email and phone are fixed, and only the code and BVN vary; Convert.ToInt32
            // turns the returned numeric scalar into the int ID.
            return Convert.ToInt32(Sql("INSERT INTO ts_Banking_Customers (CCode, CSName, CFName, CName, FingerPrintID, CPEmail, CMphone) "
                + "VALUES (@p0, 'Okafor', 'Ada', 'Ngozi', @p1, 'ada@example.com', '08030000000'); SELECT LAST_INSERT_ID();", code, bvn));
        }
    }
}
