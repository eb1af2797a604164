/*
 * Exercises the loan endpoints against a live database: each test instance seeds one customer with
 * its own BVN, then seeds loans and logins with SQL or applies for loans through the API, and
 * checks both replies and stored rows. Sql binds its extra arguments as @p0, @p1 in order and
 * returns a single value.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace LorbeRia.Tests
{
    public class LoanTests : ApiTestBase
    {
        /// <summary>
        /// These are instance fields, so xUnit builds them afresh for each test, together with the
        /// seeding in the constructor.
        /// </summary>
        private readonly string customer = CodePrefix() + "10";
        private readonly string bvn = Unique("B");

        public LoanTests()
        {
            SeedCustomer(customer, bvn);
        }

        private int SeedLoan(bool awaitingApproval = true)
        {
            return Convert.ToInt32(Sql("INSERT INTO ts_Banking_LoanLease (ProductAcctNo, CustCode, ProductName, CurrentAcct, Principal, "
                + "OutstandingPrincipal, Rate, Tenor, Installments, EffectDate, TerminalDate, Approved, Disapprove, TempRisk) "
                + "VALUES (NextAccountNumber(), @p0, 'Personal Loan', '1000000001', 5000, 5000, 10, 6, 6, '2026-01-15', '2026-07-15', @p1, 0, @p1); "
                + "SELECT LAST_INSERT_ID();", customer, awaitingApproval));
        }

        private string ApplyForLoan(decimal amount, int tenor, decimal rate, DateTime effectiveDate)
        {
            // Applies through the API so that the server derives the terminal date and schedule.
            // The account number is then read back as this customer's newest loan row, so no other
            // loan for the same customer may be inserted in between.
            Reply applied = Post("api/v1/loanapplication/add", new
            {
                Customer = customer, Amount = amount, Tenor = tenor, Rate = rate, EffectiveDate = effectiveDate,
                PaymentFrequency = "Monthly", ProductType = "Personal Loan"
            });
            Assert.Equal(HttpStatusCode.Created, applied.Status);
            Assert.Equal("Loan application was successful", applied.Message);
            return (string)Sql("SELECT ProductAcctNo FROM ts_Banking_LoanLease WHERE CustCode = @p0 ORDER BY ID DESC LIMIT 1", customer);
        }

        private void SeedLogin(string userName)
        {
            // Creates a membership user with a fixed password hash and salt. The login test relies
            // on this pair accepting the password it sends, and the lookup test expects the salt
            // back unchanged.
            Guid userId = Guid.NewGuid();
            Sql("INSERT INTO aspnet_Users (UserId, UserName) VALUES (@p0, @p1); INSERT INTO aspnet_Membership (UserId, Password, PasswordSalt) "
                + "VALUES (@p0, '5iLX67evFTYWLQf9jdxaDDLn+9Y=', 'c2JsnDOngXMyZKg1d5YikY==')", userId.ToString(), userName);
        }

        [Fact]
        public void LoginChecksTheMembershipHash()
        {
            string userName = Unique("officer");
            SeedLogin(userName);

            Reply valid = Post("api/v1/auth/login", new { userName = userName, password = "S3cret!" });
            Assert.False((bool)valid.Json["Error"]);
            Assert.Equal(userName, (string)valid.Json["Payload"]["event"]["username"]);

            Reply wrong = Post("api/v1/auth/login", new { userName = userName, password = "wrong" });
            Assert.Equal("Wrong username or password", wrong.Message);

            Reply unknown = Post("api/v1/auth/login", new { userName = "nobody", password = "S3cret!" });
            Assert.Equal("An unknown error occured", unknown.Message);

            // A null token drops the header, and this route still demands it, unlike the loan
            // approval routes that are called the same way below.
            Reply noHeader = Post("api/v1/auth/login", new { userName = userName, password = "S3cret!" }, null);
            Assert.Equal("Invalid request, your request must include " + TokenHeader, noHeader.Message);
        }

        [Fact]
        public void UserIsLookedUpWithTheirMembership()
        {
            string userName = Unique("officer");
            SeedLogin(userName);

            // The name is sent upper-cased, yet the stored name comes back, so the lookup does not
            // depend on letter case; the password is not checked by this route.
            Reply found = Post("api/v1/GetUser", new { userName = userName.ToUpper(), password = "any" });
            Assert.Equal(HttpStatusCode.Found, found.Status);
            Assert.Equal(userName, (string)found.Json["result"]["userName"]);
            Assert.Equal("c2JsnDOngXMyZKg1d5YikY==", (string)found.Json["result"]["passwordSalt"]);

            Reply unknown = Post("api/v1/GetUser", new { userName = "nobody", password = "any" });
            Assert.Equal(HttpStatusCode.NotFound, unknown.Status);
            Assert.Equal("Invalid User Credentials ", unknown.Message);

            Reply empty = Post("api/v1/GetUser", new { userName = "", password = "any" });
            Assert.Equal(HttpStatusCode.BadRequest, empty.Status);
            Assert.Equal("Customer User Name must be supplied", empty.Message);
        }

        [Fact]
        public void LoanLeasesListOnlyLoansAwaitingApproval()
        {
            int awaiting = SeedLoan();
            int other = SeedLoan(false);

            // The list covers every loan in the database, so the checks only look for the two
            // seeded IDs instead of counting entries.
            Reply all = Get("api/v1/GetLoanLease");
            Assert.Equal(HttpStatusCode.Found, all.Status);
            Assert.Contains(all.Json["customers"], l => (int)l["LoanId"] == awaiting);
            Assert.DoesNotContain(all.Json["customers"], l => (int)l["LoanId"] == other);

            Reply one = Get("api/v1/GetLoanLease/" + awaiting);
            Assert.Equal(HttpStatusCode.Found, one.Status);
            Assert.Equal("Ngozi Ada Okafor", (string)one.Json["result"]["benficiaryName"]);

            Reply approvals = Get("api/v1/loans/approvals", null);
            Assert.False((bool)approvals.Json["Error"]);
            Assert.True(approvals.Json["Payload"].Count() <= 20);

            Reply loan = Get("api/v1/loan/" + awaiting, null);
            // The amount comes back as text with a thousands separator and two decimals, so 5000
            // is shown as 5,000.00.
            Assert.Equal("5,000.00", (string)loan.Json["Payload"]["loanAmount"]);

            // A second customer with no other name is given the other loan, to check that the
            // beneficiary name is then built from first name and surname alone.
            string noOtherName = CodePrefix() + "20";
            Sql("INSERT INTO ts_Banking_Customers (CCode, CSName, CFName) VALUES (@p0, 'Okafor', 'Ada'); "
                + "UPDATE ts_Banking_LoanLease SET CustCode = @p0 WHERE ID = @p1", noOtherName, other);
            Assert.Equal("Ada Okafor", (string)Get("api/v1/loan/" + other, null).Json["Payload"]["benficiaryName"]);
        }

        [Fact]
        public void LoansAreApprovedOrDisapproved()
        {
            int approved = SeedLoan();
            int disapproved = SeedLoan();

            // Approval type 1 approves the loan. The stored row then reads approved flag 1, the
            // approver, the comment and 1 for a set approval date, joined with bars by CONCAT_WS.
            Reply approval = Post("api/v1/loan/action", new { loanId = approved, approvalType = 1, approvalComment = "Good risk", approvedBy = "manager" }, null);
            Assert.Equal("Loan has been approved", approval.Message);
            Assert.Equal("1|manager|Good risk|1", Sql("SELECT CONCAT_WS('|', Approved, ApprovedBy, ApprovalComment, DateApproved IS NOT NULL) "
                + "FROM ts_Banking_LoanLease WHERE ID = @p0", approved));

            // Type 2 through the v1 route disapproves the loan: Disapprove becomes 1, the comment
            // is kept, and the loan drops out of the approval list.
            Reply disapproval = Post("api/v1/ApproveOrDisapproveLoan", new { loanId = disapproved, approvalType = 2, approvalComment = "Too risky", approvedBy = "manager" });
            Assert.Equal(HttpStatusCode.Found, disapproval.Status);
            Assert.Equal("1|Too risky", Sql("SELECT CONCAT_WS('|', Disapprove, ApprovalComment) FROM ts_Banking_LoanLease WHERE ID = @p0", disapproved));
            Assert.DoesNotContain(Get("api/v1/GetLoanLease").Json["customers"], l => (int)l["LoanId"] == disapproved);
        }

        [Fact]
        public void ApprovingUnknownLoanFails()
        {
            // Loan id -1 matches no row. The v1 route reports this as 404, while the action route
            // sets Error in its JSON envelope.
            Reply v1 = Post("api/v1/ApproveOrDisapproveLoan", new { loanId = -1, approvalType = 1, approvalComment = "ok", approvedBy = "manager" });
            Assert.Equal(HttpStatusCode.NotFound, v1.Status);
            Assert.Equal("Approval failed", v1.Message);

            Reply action = Post("api/v1/loan/action", new { loanId = -1, approvalType = 1, approvalComment = "ok", approvedBy = "manager" }, null);
            Assert.True((bool)action.Json["Error"]);
            Assert.Equal("There was an error approving the selected loan", action.Message);
        }

        [Fact]
        public void LoanApplicationAddsTheLoanWithItsTerminalDate()
        {
            // With a tenor of 12, the stored terminal date is expected to fall tenor months after
            // the effective date, one year later here.
            string account = ApplyForLoan(1200m, 12, 12m, new DateTime(2026, 6, 1));

            Assert.Equal("1200.00|12|2027-06-01 00:00:00|Personal Loan", Sql("SELECT CONCAT_WS('|', Principal, Tenor, TerminalDate, ProductName) "
                + "FROM ts_Banking_LoanLease WHERE ProductAcctNo = @p0", account));

            Reply noCustomer = Post("api/v1/loanapplication/add", new { Customer = "", Amount = 100m, Tenor = 1, Rate = 1m, EffectiveDate = DateTime.Today, PaymentFrequency = "Monthly", ProductType = "Loan" });
            Assert.Equal(HttpStatusCode.NotFound, noCustomer.Status);
            Assert.Equal("Customer can not be empty", noCustomer.Message);

            Reply negative = Post("api/v1/loanapplication/add", new { Customer = customer, Amount = -100m, Tenor = 1, Rate = 1m, EffectiveDate = DateTime.Today, PaymentFrequency = "Monthly", ProductType = "Loan" });
            Assert.Equal(HttpStatusCode.NotFound, negative.Status);
            Assert.Equal("Transaction amount must be greater than zero", negative.Message);
        }

        [Fact]
        public void RepaymentScheduleSplitsPrincipalAndInterest()
        {
            // 1200 over 12 months at 12% a year: the interest is 1200 × 1% = 12 in month one and
            // 11 in month two, which implies 1100 remaining and so 100 of principal repaid first.
            // The principal adds up to 1200, the balance reaches 0 after the twelfth installment,
            // and the first due date falls one month after the effective date.
            string account = ApplyForLoan(1200m, 12, 12m, new DateTime(2026, 6, 1));

            Reply schedule = Get("api/v1/GetRepaymentSchedule/" + account);

            Assert.Equal(HttpStatusCode.Found, schedule.Status);
            var installments = schedule.Json["result"];
            Assert.Equal(12, installments.Count());
            Assert.Equal(new DateTime(2026, 7, 1), (DateTime)installments[0]["DueDate"]);
            Assert.Equal(12m, (decimal)installments[0]["Interest"]);
            Assert.Equal(11m, (decimal)installments[1]["Interest"]);
            Assert.Equal(1200m, installments.Sum(i => (decimal)i["Principal"]));
            Assert.Equal(0m, (decimal)installments.Last()["Balance"]);
        }

        [Fact]
        public void StatementAndCreditStatusFollowThePostings()
        {
            // The current date is the application's business date from ts_FinanceCurrentDate, not
            // the machine clock, so the loan is back-dated relative to that date.
            DateTime today = Convert.ToDateTime(Sql("SELECT CurrentDate FROM ts_FinanceCurrentDate LIMIT 1"));
            // Rate 0 makes each installment 100 of principal. The extra day before the three-month
            // mark puts the third due date just before the current date, so three installments
            // (300) are due, and with one repayment of 250 the expected default is 300 − 250 = 50.
            string account = ApplyForLoan(1200m, 12, 0m, today.AddMonths(-3).AddDays(-1));
            Sql("INSERT INTO ts_Finance_CounterpartyTransaction (TransactionDate, PostDate, CustCode, DebitAmount, CreditAmount, IsCleared, Description) "
                + "VALUES (@p1, @p1, @p0, 1200, 0, 1, 'Disbursement'), (@p2, @p2, @p0, 0, 250, 1, 'Repayment')", account, today.AddMonths(-3), today);

            Reply statement = Get("api/v1/loanstatement?AccountNo=" + account);
            Assert.Equal(HttpStatusCode.Found, statement.Status);
            // The statement keeps a running balance: 1200 after the disbursement, then 1200 − 250
            // = 950 after the repayment.
            Assert.Equal(new[] { 1200m, 950m }, statement.Json["customers"].Select(l => (decimal)l["Balance"]));

            // The credit status is found through the BVN seeded in the constructor and reports
            // this loan.
            Reply status = Get("api/v1/GetLoanLeaseBVN/" + bvn);
            Assert.Equal(HttpStatusCode.Found, status.Status);
            Assert.Equal(account, (string)status.Json["result"]["ProductAcctNo"]);
            Assert.Equal(1200m, (decimal)status.Json["result"]["Amount_Disbused"]);
            Assert.Equal(50m, (decimal)status.Json["result"]["Defaulted_Amount"]);

            Reply noStatus = Get("api/v1/GetLoanLeaseBVN/" + Unique("B"));
            Assert.Equal(HttpStatusCode.NotFound, noStatus.Status);
            Assert.Equal("Invalid LoanLease bvn ", noStatus.Message);

            Reply none = Get("api/v1/loanstatement?AccountNo=NOACCOUNT");
            Assert.Equal(HttpStatusCode.NotFound, none.Status);
            Assert.Equal("No record found", none.Message);
        }
    }
}
