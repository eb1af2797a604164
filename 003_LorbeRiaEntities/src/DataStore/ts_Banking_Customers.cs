/*
 * Customer row keyed by ID, with CCode as the customer code. The tests read the submitted BVN back
 * from FingerPrintID, and treat the row with the highest ID as the last customer when a code is
 * generated.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_Banking_Customers
    {
        public int ID { get; set; }
        public string CCode { get; set; }
        public string CusTypeS { get; set; }
        public string CTName { get; set; }
        public DateTime? CCDate { get; set; }
        public string CSName { get; set; }
        public string CName { get; set; }
        public string CFName { get; set; }
        public string CTitle { get; set; }
        public string FingerPrintID { get; set; }
        public string CGender { get; set; }
        public string CMphone { get; set; }
        public string CHPhone { get; set; }
        public string CPEmail { get; set; }
        public string CModeofID { get; set; }
        public string CCOResidence { get; set; }
        public string company { get; set; }
        public string ShortCode { get; set; }
        /// <summary>
        /// These flags are nullable, so a missing value reads as null rather than false.
        /// </summary>
        public bool? Approved { get; set; }
        public DateTime? DateApproved { get; set; }
        public bool? AccountComplete { get; set; }
        public string CCategory { get; set; }
        public string ApprovedBy { get; set; }
    }
}
