/*
 * Holds a CurrentDate that cannot be null; a NULL column makes filling the row fail.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_FinanceCurrentDate
    {
        public int ID { get; set; }
        public DateTime CurrentDate { get; set; }
    }
}
