/*
 * Request body for a two-sided posting. Paired dr and cr fields give each side its own GL account,
 * customer account, product code and narration, and shared fields hold the reference, branches,
 * company and users.
 */
namespace LorbeRia.Repository.ViewModels
{
    public class TransactionViewModel
    {
        public string postingType { get; set; }
        public string transactionType { get; set; }
        /// <summary>
        /// Not nullable, so a body without an amount binds as 0.
        /// </summary>
        public decimal amount { get; set; }
        /// <summary>
        /// Kept as text; binding the body does not parse the date.
        /// </summary>
        public string valueDate { get; set; }
        public string refNumber { get; set; }
        public string chequeNumber { get; set; }
        public string drGLAccount { get; set; }
        public string crGLAccount { get; set; }
        public string drCustomerAccount { get; set; }
        public string crCustomerAccount { get; set; }
        public string drProductCode { get; set; }
        public string crProductCode { get; set; }
        public string drNarration { get; set; }
        public string crNarration { get; set; }
        public string misCode { get; set; }
        public string companyCode { get; set; }
        public string sourceBranch { get; set; }
        public string destinationBranch { get; set; }
        public string postedBy { get; set; }
        public string approvedBy { get; set; }
    }
}
