/*
 * Carries the inputs of a loan request; Tenor and Rate may stay null, while Amount and
 * EffectiveDate default to zero and DateTime.MinValue when unset.
 */
namespace LorbeRia.Repository.ViewModels
{
    using System;

    public class LoanApplicationModel
    {
        public string Customer { get; set; }
        public decimal Amount { get; set; }
        public int? Tenor { get; set; }
        public decimal? Rate { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string PaymentFrequency { get; set; }

        public string ProductType { get; set; }

    }
}
