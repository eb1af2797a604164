/*
 * Declares the data-access contract for the banking service: customer reads and saves, existence
 * checks on accounts, MIS codes, users, branches and companies, ledger postings (single or bulk),
 * and loan or lease lookups, approval, applications, repayment schedules and statements. The
 * interface fixes only inputs and result types; implementers decide how each operation works.
 */
using System.Collections.Generic;
using LorbeRia.Repository.ViewModels;
using LorbeRia.Entities.DataStore;
using System.Runtime.CompilerServices;

namespace LorbeRia.Repository.Interfaces
{
    public interface IBrilabexAPIRepository
    {
        ts_Banking_CustomerAccountType GetCustomerAccountType(int id);

        List<CustomerList_Result1> GetAllCustomers();
        /// <summary>
        /// Get Loanlease by Customer BVN details
        /// </summary>
        LoanBVNViewModel GetLoanLeaseBVN(string BVN);

        int GenerateCustCode(string customerId);
        List<spd_ViewRepaymentSchedule_Result2> GetRepaymentSchedule(string AccountNo);
        /// <summary>
        /// These checks take string identifiers and return a yes/no answer. The GL check below is
        /// phrased negatively, so true reports absence.
        /// </summary>
        bool isAccountIdExist(string accountId);
        bool isAccountNumberValid(string accountNo);
        bool isMisCodeValid(string misCode);
        bool isUserValid(string username);
        bool isBranchValid(string branchId);
        bool isCompanyValid(string coyId);
        bool glAccountNotExistOnBrilabex(string glAccount);
        /// <summary>
        /// Saving returns a string while updating returns a bool.
        /// </summary>
        string saveCustomer(CustomerViewModel cust);
        bool updateCustomer(CustomerViewModel cust);
        bool doPostings(TransactionViewModel trans);
        bool postTransaction(TransactionsModel trans);
        /// <summary>
        /// Bulk postings report a string, unlike the bool from single postings.
        /// </summary>
        string postBulkTransaction(IEnumerable<TransactionsModel> trans);
        string postRawBulkTransaction(IEnumerable<TransactionsModel> trans);
        MembershipViewModel GetUser(LoginModel model);
        IEnumerable<LoanViewModel> GetLoanLeases();
        LoanViewModel GetLoanLease(int id);
        bool ApproveOrDisapproveLoan(LoanApprovalModel loan);
        List<sp_LoanStatementforAPI_Result> GetLoanStatement(string AccountNo);

        int LoanApplication(LoanApplicationModel trans);
    }
}
