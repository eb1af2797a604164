/*
 * Entity for a raw posting row. Because the pluralising convention is removed, the table name
 * comes straight from the class, so it maps to table APIRawTransaction. Every column except ID may
 * be null.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;

    public class APIRawTransaction
    {
        public int ID { get; set; }
        public int? TransactionType { get; set; }
        public string ApplicationId { get; set; }
        public string Narration { get; set; }
        public string RefNumber { get; set; }
        public decimal? Amount { get; set; }
        public string GLAccount { get; set; }
        public string PostedBy { get; set; }
        public string ApprovedBy { get; set; }
        public string SourceBranch { get; set; }
        public string MISCOde { get; set; }
        public string CustomerAccount { get; set; }
        public string CompanyCode { get; set; }
        public string CustomerCode { get; set; }
        public string ProductCode { get; set; }
        public bool? IsCustomer { get; set; }
        public string PostLegType { get; set; }
        public DateTime? ValueDate { get; set; }
        public DateTime? DateCreated { get; set; }
        public string ControlRef { get; set; }
    }
}
