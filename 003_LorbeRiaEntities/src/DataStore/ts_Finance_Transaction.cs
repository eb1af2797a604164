/*
 * Ledger posting line with an approval flag, batch and reference, value date, branches, company,
 * account and separate debit and credit amounts. Every column except ID may be null.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_Finance_Transaction
    {
        public int ID { get; set; }
        public string ApplicationID { get; set; }
        public bool? Approved { get; set; }
        public string ApprovedBy { get; set; }
        public string BatchRef { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int? TransactionType { get; set; }
        public string PostedBy { get; set; }
        /// <summary>
        /// Stored as text, unlike the DateTime? date columns.
        /// </summary>
        public string PostingTime { get; set; }
        public DateTime? ValueDate { get; set; }
        public string SourceBranch { get; set; }
        public string DestinationBranch { get; set; }
        public string Ref { get; set; }
        public string Miscode { get; set; }
        public string sCoyCode { get; set; }
        public string NonBrAccountID { get; set; }
        public decimal? DebitAmt { get; set; }
        public decimal? CreditAmt { get; set; }
        public string AccountID { get; set; }
        public string LEGTYPE { get; set; }
        public string Description { get; set; }
    }
}
