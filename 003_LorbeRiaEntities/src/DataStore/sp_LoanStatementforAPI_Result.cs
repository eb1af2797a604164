/*
 * Row shape for the sp_LoanStatementforAPI procedure: one statement line with dates, product,
 * customer code, debit and credit amounts and several balance figures. Every property is nullable,
 * so NULL columns come through as null instead of making the row fail.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class sp_LoanStatementforAPI_Result
    {
        public DateTime? TransactionDate { get; set; }
        public DateTime? PostDate { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
        public string ProductAcctNo { get; set; }
        public string CustCode { get; set; }
        public string Description { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? CreditAmount { get; set; }
        public string BrCode { get; set; }
        public string CoyCode { get; set; }
        public string DoneBy { get; set; }
        public decimal? OpeningBalance { get; set; }
        public decimal? endBalance { get; set; }
        public decimal? Balance { get; set; }
        public decimal? AvailableBalance { get; set; }
        public decimal? PendingCredit { get; set; }
        public decimal? PendingDebit { get; set; }
        public decimal? LedgerBalance { get; set; }
    }
}
