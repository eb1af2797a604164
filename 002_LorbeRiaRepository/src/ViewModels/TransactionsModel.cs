/*
 * Request body for one leg of a posting. It has a single GL or customer account, product and
 * narration, and postLegType names the leg.
 */
namespace LorbeRia.Repository.ViewModels
{
    public class TransactionsModel
    {
        public string postingType { get; set; }
        public string postLegType { get; set; }
        public string transactionType { get; set; }
        public decimal amount { get; set; }
        public string valueDate { get; set; }
        public string refNumber { get; set; }
        public string glAccount { get; set; }
        public string customerAccount { get; set; }
        public string customerCode { get; set; }
        public string productCode { get; set; }
        /// <summary>
        /// Nullable, so an absent isCustomer stays null rather than becoming false.
        /// </summary>
        public bool? isCustomer { get; set; }
        public string narration { get; set; }
        public string misCode { get; set; }
        public string companyCode { get; set; }
        public string sourceBranch { get; set; }
        public string postedBy { get; set; }
        public string approvedBy { get; set; }
    }
}
