/*
 * Transaction line with separate nullable DebitAmount and CreditAmount columns, a GL account, and
 * customer and product codes. Every column except ID may be null.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_Finance_CounterpartyTransaction
    {
        public int ID { get; set; }
        public string Ref { get; set; }
        public string BatchRef { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int? TransactionType { get; set; }
        public string UserName { get; set; }
        public DateTime? PostDate { get; set; }
        public string Branch { get; set; }
        public string FormNo { get; set; }
        public string Coy { get; set; }
        public string GLAccountID { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? CreditAmount { get; set; }
        public bool? IsCleared { get; set; }
        public string CustCode { get; set; }
        public string ProductCode { get; set; }
        public string Description { get; set; }
    }
}
