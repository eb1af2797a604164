/*
 * Tests the transaction posting routes: two-leg postings on v1, single legs and bulk saves on v2,
 * and staging of bulk requests into APIRawTransaction. The constructor seeds two GL accounts and
 * uses the test's reference as MIS code, branch, company and staff name. This lets the default
 * requests from Posting and Leg pass every lookup, and each refusal case overrides one value with
 * an unseeded one. Count filters on the same reference, so zero-row checks stay scoped to this
 * test instance.
 */
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace LorbeRia.Tests
{
    public class PostingTests : ApiTestBase
    {
        private readonly string reference = Unique("P");
        private readonly string drGL = Unique("GD");
        private readonly string crGL = Unique("GC");

        public PostingTests()
        {
            Sql("INSERT INTO ts_Finance_ChartOfAccount (AccountID) VALUES (@p0), (@p1); INSERT INTO ts_Mis_Info (MisCode) VALUES (@p2); "
                + "INSERT INTO ts_CoyBranch (brID) VALUES (@p2); INSERT INTO ts_CompanyInfo (coyID) VALUES (@p2); "
                + "INSERT INTO Security_Users (StaffName) VALUES (@p2)", drGL, crGL, reference);
        }

        /// <summary>
        /// Builds a v1 two-leg request that by default debits drGL and credits crGL for 250. Each
        /// optional argument left null falls back to a seeded value, so passing one swaps in a
        /// single unknown or invalid field.
        /// </summary>
        private object Posting(int postingType, decimal amount = 250m, string narration = "Transfer", string crGLAccount = null,
            string user = null, string branch = null, string misCode = null, string company = null, string drProductCode = "SAV", string crProductCode = "CUR")
        {
            return new
            {
                postingType = postingType.ToString(), transactionType = "1", amount = amount, valueDate = "2026-12-01", refNumber = reference,
                chequeNumber = "", drGLAccount = drGL, crGLAccount = crGLAccount ?? crGL, drCustomerAccount = "D" + reference,
                crCustomerAccount = "C" + reference, drProductCode = drProductCode, crProductCode = crProductCode, drNarration = narration, crNarration = narration,
                misCode = misCode ?? reference, companyCode = company ?? reference, sourceBranch = branch ?? reference,
                destinationBranch = reference, postedBy = user ?? reference, approvedBy = reference
            };
        }

        /// <summary>
        /// Builds one v2 leg, where postLegType "2" defaults to the debit GL and any other value to
        /// the credit GL. Amounts are positive for the bulk save route and signed for the staging
        /// routes, where legs balance when they sum to zero.
        /// </summary>
        private object Leg(string postLegType, decimal amount, string postingType = "1", string glAccount = null)
        {
            return new
            {
                postingType = postingType, postLegType = postLegType, transactionType = "1", amount = amount, valueDate = "2026-12-01",
                refNumber = reference, glAccount = glAccount ?? (postLegType == "2" ? drGL : crGL), customerAccount = "D" + reference,
                customerCode = "C001", productCode = "SAV", isCustomer = false, narration = "Bulk", misCode = reference,
                companyCode = reference, sourceBranch = reference, postedBy = reference, approvedBy = reference
            };
        }

        /// <summary>
        /// Counts the table's rows of this test's reference; the condition's values are bound as @p1, @p2, ...
        /// </summary>
        private long Count(string table, string where = "", params object[] values)
        {
            // The reference is always @p0, so the condition's placeholders start at @p1 and a
            // non-empty where must begin with " AND". For example, Count(t, " AND BatchRef = @p1",
            // batchRef) binds the reference, then that batch.
            return Convert.ToInt64(Sql("SELECT COUNT(*) FROM " + table + " WHERE Ref = @p0" + where, new object[] { reference }.Concat(values).ToArray()));
        }

        [Fact]
        public void TwoLegPostingsWriteBothLegsUnderTheNextBatchNumber()
        {
            // A random seed batch number is written as a 10-digit zero-padded BatchRef. The four
            // postings are then expected under seed + 1 to seed + 4 in turn; for example, 1234567
            // + 2 gives 0001234569.
            int batch = new Random().Next(1000000, 90000000);
            Sql("INSERT INTO ts_Finance_Transaction (BatchRef) VALUES (@p0)", batch.ToString().PadLeft(10, '0'));
            // Indexed by posting type, with slot 0 unused: type 1 writes no counterparty row,
            // types 2 and 4 write one each, and type 3 writes two.
            int[] counterpartyRows = { 0, 0, 1, 2, 1 };

            for (int postingType = 1; postingType <= 4; postingType++)
            {
                Reply posted = Post("api/v1/transaction/add", Posting(postingType));

                Assert.Equal(HttpStatusCode.Created, posted.Status);
                Assert.Equal("Operation was successful", posted.Message);
                string batchRef = (batch + postingType).ToString().PadLeft(10, '0');
                // Both GL legs land in ts_Finance_Transaction under the same batch: a 250 debit on
                // drGL and a 250 credit on crGL.
                Assert.Equal(1L, Count("ts_Finance_Transaction", " AND BatchRef = @p1 AND AccountID = @p2 AND DebitAmt = 250 AND CreditAmt = 0", batchRef, drGL));
                Assert.Equal(1L, Count("ts_Finance_Transaction", " AND BatchRef = @p1 AND AccountID = @p2 AND DebitAmt = 0 AND CreditAmt = 250", batchRef, crGL));
                Assert.Equal(counterpartyRows[postingType], Count("ts_Finance_CounterpartyTransaction", " AND BatchRef = @p1", batchRef));
            }

            // A BatchRef that is not a number is added, yet the next two postings are still
            // expected at seed + 5 and seed + 6.
            Sql("INSERT INTO ts_Finance_Transaction (BatchRef) VALUES (@p0)", reference);
            // With one product code blank, the checks below look for a 250 counterparty row of
            // that batch that carries the other side's product code.
            Post("api/v1/transaction/add", Posting(3, drProductCode: ""));
            Post("api/v1/transaction/add", Posting(3, crProductCode: ""));
            Assert.Equal(1L, Count("ts_Finance_CounterpartyTransaction", " AND BatchRef = @p1 AND DebitAmount = 250 AND ProductCode = 'CUR'", (batch + 5).ToString().PadLeft(10, '0')));
            Assert.Equal(1L, Count("ts_Finance_CounterpartyTransaction", " AND BatchRef = @p1 AND CreditAmount = 250 AND ProductCode = 'SAV'", (batch + 6).ToString().PadLeft(10, '0')));
        }

        [Fact]
        public void TwoLegPostingChecksRefuseBadRequests()
        {
            // Each case changes one field of an otherwise valid request. A whitespace-only
            // narration counts as empty, and both zero and negative amounts are refused.
            var cases = new[]
            {
                Tuple.Create(Posting(1, narration: " "), "Narration can not be empty"),
                Tuple.Create(Posting(1, amount: 0m), "Transaction amount must be greater than zero"),
                Tuple.Create(Posting(1, amount: -50m), "Transaction amount must be greater than zero"),
                Tuple.Create(Posting(1, crGLAccount: "NOGL"), "NOGL was not found in Brilabex Application"),
                Tuple.Create(Posting(1, user: "nobody"), "nobody was not found in Brilabex Application"),
                Tuple.Create(Posting(1, branch: "NOBR"), "The supplied source branch was not found in Brilabex"),
                Tuple.Create(Posting(1, misCode: "NOMIS"), "MisCode not found in Brilabex"),
                Tuple.Create(Posting(1, company: "NOCOY"), "Company code not found in Brilabex")
            };

            foreach (var item in cases)
            {
                Reply refused = Post("api/v1/transaction/add", item.Item1);
                Assert.Equal(HttpStatusCode.NotFound, refused.Status);
                Assert.Equal(item.Item2, refused.Message);
            }
            Assert.Equal(0L, Count("ts_Finance_Transaction"));
        }

        [Fact]
        public void SingleLegsPostCreditOrDebitWithOneCounterpartyRowPerReference()
        {
            // Two single legs under the same reference, debit then credit: both GL rows are
            // written, but only one counterparty row results for the reference.
            Reply debit = Post("api/v2/transaction/add", Leg("2", 75m, "2"));
            Reply credit = Post("api/v2/transaction/add", Leg("1", 75m, "2"));

            Assert.Equal(HttpStatusCode.Created, debit.Status);
            Assert.Equal(HttpStatusCode.Created, credit.Status);
            Assert.Equal(1L, Count("ts_Finance_Transaction", " AND AccountID = @p1 AND DebitAmt = 75 AND CreditAmt = 0", drGL));
            Assert.Equal(1L, Count("ts_Finance_Transaction", " AND AccountID = @p1 AND DebitAmt = 0 AND CreditAmt = 75", crGL));
            Assert.Equal(1L, Count("ts_Finance_CounterpartyTransaction"));
        }

        [Fact]
        public void SingleLegChecksRefuseUnknownAccounts()
        {
            Reply noGL = Post("api/v2/transaction/add", Leg("1", 75m, glAccount: "NOGL"));
            Assert.Equal(HttpStatusCode.NotFound, noGL.Status);
            Assert.Equal("NOGL was not found in Brilabex Application", noGL.Message);

            Reply noAmount = Post("api/v2/transaction/add", Leg("1", 0m));
            Assert.Equal(HttpStatusCode.NotFound, noAmount.Status);
            Assert.Equal("Transaction amount must be greater than zero", noAmount.Message);
        }

        [Fact]
        public void BalancedBulkIsSavedAndUnbalancedIsRefusedWhole()
        {
            // 100 credited against 90 debited fails with 500 and writes nothing, not even part of
            // the request. A credit of 100 against debits of 60 and 40 balances, and all three
            // rows are written.
            Reply unbalanced = Post("api/v2/transaction/bulk/save", new[] { Leg("1", 100m), Leg("2", 90m) });
            Assert.Equal(HttpStatusCode.InternalServerError, unbalanced.Status);
            Assert.Equal(0L, Count("ts_Finance_Transaction"));

            Reply saved = Post("api/v2/transaction/bulk/save", new[] { Leg("1", 100m), Leg("2", 60m), Leg("2", 40m) });
            Assert.Equal(HttpStatusCode.Created, saved.Status);
            Assert.Equal("Operation was successful", saved.Message);
            Assert.Equal(3L, Count("ts_Finance_Transaction"));
            Assert.Equal(100m, Sql("SELECT SUM(CreditAmt) FROM ts_Finance_Transaction WHERE Ref = @p0", reference));

            // Legs of posting type 4 add one counterparty row for the pair.
            Reply customerToGL = Post("api/v2/transaction/bulk/save", new[] { Leg("2", 20m, "4"), Leg("1", 20m, "4") });
            Assert.Equal(HttpStatusCode.Created, customerToGL.Status);
            Assert.Equal(1L, Count("ts_Finance_CounterpartyTransaction"));
        }

        [Fact]
        public void BalancedBulkIsStagedUnderOneControlReference()
        {
            // The staging control reference comes from the next APIRawTransaction ID: with a
            // current maximum of 41, the next ID is 42 and the expected reference is REF0000042.
            // No other row may be staged between this read and the request.
            int nextId = Convert.ToInt32(Sql("SELECT COALESCE(MAX(ID), 0) + 1 FROM APIRawTransaction"));

            // Staging legs carry signed amounts, so +100 and −100 balance. This route answers
            // through Reason, while the insert route below uses the JSON envelope.
            Reply added = Post("api/v2/transaction/bulk/add", new[] { Leg("1", 100m), Leg("2", -100m) });

            Assert.Equal(HttpStatusCode.Created, added.Status);
            Assert.Equal("Operation was successful", added.Reason);
            string controlRef = "REF" + nextId.ToString().PadLeft(7, '0');
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM APIRawTransaction WHERE RefNumber = @p0 AND ControlRef = @p1", reference, controlRef)));

            Reply inserted = Post("api/v2/transaction/bulk/insert", new[] { Leg("1", 30m), Leg("2", -30m) });

            Assert.False((bool)inserted.Json["Error"]);
            Assert.Equal("Operation was successful", inserted.Message);
            // Both staging routes write under the same reference, two rows each, so four rows in
            // all.
            Assert.Equal(4L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM APIRawTransaction WHERE RefNumber = @p0", reference)));
        }

        [Fact]
        public void StagingRefusesUnbalancedIncompleteAndEmptyBulks()
        {
            // 100 against −90 sums to 10 and is refused as unbalanced by both staging routes. A
            // blank GL is refused even when the amounts balance.
            Reply unbalanced = Post("api/v2/transaction/bulk/add", new[] { Leg("1", 100m), Leg("2", -90m) });
            Assert.Equal(HttpStatusCode.NotAcceptable, unbalanced.Status);
            Assert.Equal("Transaction not balance", unbalanced.Reason);

            Reply unbalancedInsert = Post("api/v2/transaction/bulk/insert", new[] { Leg("1", 100m), Leg("2", -90m) });
            Assert.True((bool)unbalancedInsert.Json["Error"]);
            Assert.Equal("Transaction not balance", unbalancedInsert.Message);

            Reply noGL = Post("api/v2/transaction/bulk/add", new[] { Leg("1", 100m, glAccount: ""), Leg("2", -100m) });
            Assert.Equal(HttpStatusCode.NotAcceptable, noGL.Status);

            // An empty array yields 204, and none of the refused requests stages a row.
            Assert.Equal(HttpStatusCode.NoContent, Post("api/v2/transaction/bulk/add", new object[0]).Status);
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM APIRawTransaction WHERE RefNumber = @p0", reference)));
        }
    }
}
