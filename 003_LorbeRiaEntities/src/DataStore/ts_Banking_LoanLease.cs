/*
 * Loan or lease account row with principal, rate, tenor and dates. Approval state is kept in
 * separate Approved and Disapprove flags, with the approver, date and comment.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_Banking_LoanLease
    {
        public int ID { get; set; }
        public string ProductAcctNo { get; set; }
        public string CustCode { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// A string here, unlike the bool? of the same name on ts_Banking_CASA.
        /// </summary>
        public string CurrentAcct { get; set; }
        public decimal? Principal { get; set; }
        public decimal? OutstandingPrincipal { get; set; }
        public decimal? Rate { get; set; }
        public int? Tenor { get; set; }
        public int? Installments { get; set; }
        public DateTime? EffectDate { get; set; }
        public DateTime? TerminalDate { get; set; }
        public string OpeningComment { get; set; }
        public bool? TempRisk { get; set; }
        public bool? Approved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? DateApproved { get; set; }
        public bool? Disapprove { get; set; }
        public string ApprovalComment { get; set; }
    }
}
