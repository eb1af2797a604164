/*
 * Repayment schedule row; no property is nullable, so a NULL column makes filling the row fail.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class spd_ViewRepaymentSchedule_Result2
    {
        public DateTime DueDate { get; set; }
        public decimal Principal { get; set; }
        public decimal Interest { get; set; }
        public decimal Balance { get; set; }
    }
}
