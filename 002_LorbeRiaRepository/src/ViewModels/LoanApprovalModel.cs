/*
 * Request body carrying a loan ID, an approval type code, a comment and the approver.
 */
namespace LorbeRia.Repository.ViewModels
{
    public class LoanApprovalModel
    {
        public int loanId { get; set; }
        public int approvalType { get; set; }
        public string approvalComment { get; set; }
        public string approvedBy { get; set; }
    }
}
