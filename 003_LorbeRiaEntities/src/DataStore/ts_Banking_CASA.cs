/*
 * Account row that links a NubanAccountNumber to a customer through CustCode; the tests find a new
 * customer's code here by account number.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class ts_Banking_CASA
    {
        public int ID { get; set; }
        public string AccountName { get; set; }
        public string COTCreatedBy { get; set; }
        public string CoyCode { get; set; }
        public bool? Approved { get; set; }
        public string ApprovedBy { get; set; }
        public bool? CurrentAcct { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool? Email { get; set; }
        public string NubanAccountNumber { get; set; }
        public string ProductAcctNo { get; set; }
        public string CustCode { get; set; }
    }
}
