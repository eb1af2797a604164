/*
 * Each test seeds rows with Sql, calls the API and checks the status, the Message text and the
 * rows written. Customer codes start from CodePrefix, so each expected code is tied to a row the
 * test has just seeded as the last customer. One test deletes every customer, which works only
 * because tests run one at a time. Code generation is also called on the repository directly.
 */
using LorbeRia.Entities.DataStore;
using LorbeRia.Repository.Repositories;
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace LorbeRia.Tests
{
    public class CustomerTests : ApiTestBase
    {
        /// <summary>
        /// Anonymous object serialised as the JSON body. The defaults are a valid BVN and email,
        /// and either can be swapped to provoke a validation error.
        /// </summary>
        private static object NewCustomer(string bvn = "22211133344", string email = "ada@example.com")
        {
            return new
            {
                BVN = bvn, firstname = "Ada", othername = "Ngozi", surname = "Obi", gender = "F", mobilePhone = "08030000001",
                email = email, title = "Mrs", CMStatus = "Active", residence = "Lagos", dateOfBirth = "1990-05-01"
            };
        }

        [Fact]
        public void CustomersAreListedAndNoneAnswersNotFound()
        {
            // The prefix plus "10" gives a code unique to this run.
            string code = CodePrefix() + "10";
            SeedCustomer(code);
            Reply listed = Get("api/v1/customers");
            // A successful listing answers 302 Found, not 200.
            Assert.Equal(HttpStatusCode.Found, listed.Status);
            Assert.Contains(listed.Json["customers"], c => (string)c["CCode"] == code);
            // Result_Count must equal the number of customers listed.
            Assert.Equal(listed.Json["customers"].Count(), (int)listed.Json["Result_Count"]);

            // Empties the table so the listing has nothing to return.
            Sql("DELETE FROM ts_Banking_Customers");
            Reply none = Get("api/v1/customers");
            Assert.Equal(HttpStatusCode.NotFound, none.Status);
            Assert.Equal("No record found", none.Message);
        }

        [Fact]
        public void OpeningCustomersGivesEachANewAccountNumberAndCode()
        {
            string prefix = CodePrefix();
            // This seeded row is last by ID, so the next opened customer's code follows the prefix
            // plus "10".
            SeedCustomer(prefix + "10");

            Reply first = Post("api/v1/customer/add", NewCustomer());
            Reply second = Post("api/v1/customer/add", NewCustomer());

            Assert.Equal(HttpStatusCode.Created, first.Status);
            Assert.Equal(HttpStatusCode.Created, second.Status);
            // The new account number is the last space-separated word of Message.
            string firstNumber = first.Message.Split(' ').Last();
            string secondNumber = second.Message.Split(' ').Last();
            Assert.Matches("^[0-9]{10}$", firstNumber);
            Assert.NotEqual(firstNumber, secondNumber);
            // Codes step up from the seed: prefix10 becomes prefix11 for the first opening and
            // prefix12 for the second.
            Assert.Equal(prefix + "11", Sql("SELECT CustCode FROM ts_Banking_CASA WHERE NubanAccountNumber = @p0", firstNumber));
            Assert.Equal(prefix + "12", Sql("SELECT CustCode FROM ts_Banking_CASA WHERE NubanAccountNumber = @p0", secondNumber));
            // The submitted BVN lands in FingerPrintID of the new customer.
            Assert.Equal("22211133344", Sql("SELECT FingerPrintID FROM ts_Banking_Customers WHERE CCode = @p0", prefix + "11"));
            // The alert row is keyed by customer code and keeps the submitted email.
            Assert.Equal("ada@example.com", Sql("SELECT Email FROM ts_Banking_CASAAlerts WHERE AccountNo = @p0", prefix + "12"));

            // Seeding prefix100 checks that the part after the four-character prefix grows as a
            // number: the expected next code is prefix101.
            SeedCustomer(prefix + "100");
            Reply third = Post("api/v1/customer/add", NewCustomer());
            Assert.Equal(prefix + "101", Sql("SELECT CustCode FROM ts_Banking_CASA WHERE NubanAccountNumber = @p0", third.Message.Split(' ').Last()));
        }

        [Fact]
        public void OpeningCustomerChecksBvnAndEmail()
        {
            // An empty BVN is rejected with 400 and a Message naming the field.
            Reply noBvn = Post("api/v1/customer/add", NewCustomer(bvn: ""));
            Assert.Equal(HttpStatusCode.BadRequest, noBvn.Status);
            Assert.Equal("Customer BVN", noBvn.Message);

            Reply badEmail = Post("api/v1/customer/add", NewCustomer(email: "not-an-email"));
            Assert.Equal(HttpStatusCode.BadRequest, badEmail.Status);
            Assert.Equal("A valid email is required", badEmail.Message);
        }

        [Fact]
        public void UpdatingCustomerChangesTheirDetails()
        {
            string code = CodePrefix() + "10";
            SeedCustomer(code);
            // Only the code and the new name and contact fields are sent, and each of them is
            // expected to change.
            var update = new { customerCode = code, email = "ngozi@example.com", surname = "Eze", othername = "Chi", firstname = "Ngozi", mobilePhone = "08039999999" };

            Reply updated = Post("api/v1/customer/update", update);

            Assert.Equal(HttpStatusCode.Created, updated.Status);
            // CONCAT_WS joins the five columns with '|' in the order the update fills them:
            // surname, first name, other name, email, phone.
            Assert.Equal("Eze|Ngozi|Chi|ngozi@example.com|08039999999",
                Sql("SELECT CONCAT_WS('|', CSName, CFName, CName, CPEmail, CMphone) FROM ts_Banking_Customers WHERE CCode = @p0", code));
        }

        [Fact]
        public void UpdatingUnknownOrUncodedCustomerFails()
        {
            // An unknown code answers 500 with a generic Message, not 404.
            Reply unknown = Post("api/v1/customer/update", new { customerCode = "NOSUCH", email = "a@example.com", surname = "A", othername = "B", firstname = "C", mobilePhone = "1" });
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.Status);
            Assert.Equal("An unknown error occured", unknown.Message);

            // Leaving out customerCode gives 400 with its own Message.
            Reply uncoded = Post("api/v1/customer/update", new { email = "a@example.com", mobilePhone = "1" });
            Assert.Equal(HttpStatusCode.BadRequest, uncoded.Status);
            Assert.Equal("Customer code must be supplied", uncoded.Message);
        }

        [Fact]
        public void ReferenceChecksAnswerFromTheTables()
        {
            string value = Unique("R");
            // One value goes into the five lookup tables in a single command, so every check below
            // finds it.
            Sql("INSERT INTO ts_Finance_ChartOfAccount (AccountID) VALUES (@p0); INSERT INTO ts_Mis_Info (MisCode) VALUES (@p0); "
                + "INSERT INTO ts_CoyBranch (brID) VALUES (@p0); INSERT INTO ts_CompanyInfo (coyID) VALUES (@p0); "
                + "INSERT INTO Security_Users (StaffName) VALUES (@p0)", value);
            // Each row holds the endpoint, the Message when the value is found and the Message
            // when it is not. The texts are compared exactly, spelling and trailing space
            // included.
            var checks = new[]
            {
                new[] { "isAccountIdExist", "Account Number Exist", "Accont Number dose not Exist" },
                new[] { "isAccountNumberValid", "Account Number is Valid", "Invalid Account Number" },
                new[] { "isMisCodeValid", "isMisCodeValid is Valid", "Invalid isMisCodeValid" },
                new[] { "isBranchValid", "branchId is Valid", "Invalid branchId" },
                new[] { "isCompanyValid", "company Id is Valid", "Invalid company Id" },
                new[] { "isUserValid", "User is Valid", "Invalid User " }
            };

            foreach (string[] check in checks)
            {
                // A value that is found answers 302.
                Reply known = Get("api/v1/" + check[0] + "/" + value);
                Assert.Equal(HttpStatusCode.Found, known.Status);
                Assert.Equal(check[1], known.Message);
                // Appending "X" makes a value that no table holds.
                Reply unknown = Get("api/v1/" + check[0] + "/" + value + "X");
                Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
                Assert.Equal(check[2], unknown.Message);
            }

            // This check is inverted: a known GL account answers NotFound and an unknown one
            // answers Found.
            Assert.Equal(HttpStatusCode.NotFound, Get("api/v1/glAccountNotExistOnBrilabex/" + value).Status);
            Assert.Equal(HttpStatusCode.Found, Get("api/v1/glAccountNotExistOnBrilabex/" + value + "X").Status);
            // Transaction type 1 is expected to be valid without any seeding.
            Assert.Equal(HttpStatusCode.Found, Get("api/v1/isTransactionTypeValid/1").Status);
        }

        [Fact]
        public void GeneratingCustomerCodeFollowsTheLastCustomer()
        {
            string prefix = CodePrefix();
            // The coded row comes first and the uncoded row last by ID, so generation follows
            // prefix15.
            SeedCustomer(prefix + "15");
            int id = SeedCustomer(null);
            // Calls the repository directly with two new contexts, bypassing HTTP; both contexts
            // read their connection strings from the test config.
            var repository = new BrilabexAPIRepository(new BrilaBexFundManagerEntities(), new MobileApprovalEntities());

            int changed = repository.GenerateCustCode(id.ToString());

            // Exactly one row is expected to be updated.
            Assert.Equal(1, changed);
            // prefix15 is followed by prefix16.
            Assert.Equal(prefix + "16", Sql("SELECT CCode FROM ts_Banking_Customers WHERE ID = @p0", id));
        }
    }
}
