/*
 * Row shape for the spd_Banking_CreditStatusByBVN procedure. Amounts, rate, tenor and dates are
 * nullable, so NULL columns read as null.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class spd_Banking_CreditStatusByBVN_Result
    {
        public string ProductAcctNo { get; set; }
        public string Customer { get; set; }
        public decimal? OutstandingPrincipal { get; set; }
        public int? Tenor { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public decimal? Rate { get; set; }
        public DateTime? TerminalDate { get; set; }
        public string BVN { get; set; }
        public decimal? Amount_Disbused { get; set; }
        public decimal? Defaulted_Amount { get; set; }
        public decimal? Penal_Charge { get; set; }
    }
}
