/*
 * Creates customers with their alert and deposit account records, checks codes and accounts
 * against reference tables, writes ledger and counterparty postings, stages raw bulk postings, and
 * reads or updates loan data. Two injected Entity Framework contexts are shared by every method:
 * db for the banking and finance tables and stored procedures, and loanDB for loan leases, their
 * customers and membership users. The posting methods queue all their rows with Add and commit
 * them in one save at the end of the call, while saveCustomer saves in three separate steps.
 * Creation, approval and value dates come from the finance current date that getSystemDate reads,
 * except loan approval, which uses UtcNow.
 */
using LorbeRia.Entities.DataStore;
using LorbeRia.Repository.Interfaces;
using LorbeRia.Repository.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LorbeRia.Repository.Utils;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Metadata.Edm;


namespace LorbeRia.Repository.Repositories
{
    /// <summary>
    /// Implements IBrilabexAPIRepository over two injected contexts. Methods keep no state of their
    /// own between calls beyond what those contexts track, so entities added but not yet saved in
    /// one call stay pending in db until some later SaveChanges.
    /// </summary>
    public class BrilabexAPIRepository : IBrilabexAPIRepository
    {
        /// <summary>
        /// Context for customer, CASA, chart-of-account, finance transaction, counterparty and raw
        /// API tables, plus the stored procedures used for account numbers, customer lists, credit
        /// status, schedules and loan applications.
        /// </summary>
        private BrilaBexFundManagerEntities db;
        /// <summary>
        /// Second context, used only by the loan-lease, loan-approval and login lookups; its
        /// customer table is read separately from db's.
        /// </summary>
        private MobileApprovalEntities loanDB;

        /// <summary>
        /// Both contexts are supplied by the caller and never disposed here, so the caller owns
        /// their lifetime and must keep them alive while deferred queries such as GetLoanLeases are
        /// enumerated.
        /// </summary>
        public BrilabexAPIRepository(BrilaBexFundManagerEntities _db, MobileApprovalEntities _loanDB)
        {
            db = _db;
            this.loanDB = _loanDB;
        }

        #region Private Methods

        /// <summary>
        /// Returns the finance current date from the first row of ts_FinanceCurrentDate, with no
        /// ordering applied. When the table is empty, FirstOrDefault yields default(DateTime),
        /// 0001-01-01, and that value is stored wherever this date is used. Each call runs its own
        /// query.
        /// </summary>
        private DateTime getSystemDate()
        {
            return db.ts_FinanceCurrentDate.Select(x => x.CurrentDate).FirstOrDefault();
        }

        /// <summary>
        /// Commits pending changes on db and reports true only if at least one row was written, so
        /// a save with nothing to change returns false rather than failing.
        /// </summary>
        private bool SaveAll()
        {
            return db.SaveChanges() > 0;
        }

        #endregion Private Methods

        #region IBrilabexAPIRepository Implementation

        #region Customer Setup

        /// <summary>
        /// Find first checks entities already tracked by db and only then queries by primary key;
        /// it returns null when no row has this id, which saveCustomer does not guard against.
        /// </summary>
        public ts_Banking_CustomerAccountType GetCustomerAccountType(int id)
        {
            return db.ts_Banking_CustomerAccountType.Find(id);
        }

        /// <summary>
        /// Builds a new customer code from the highest-ID customer, then saves a CASA alert row,
        /// the customer row and, if the customer insert wrote exactly one row, a CASA account. It
        /// returns the NUBAN number taken from GetNubanAccountNumber even when the CASA row is not
        /// added.
        /// </summary>
        public string saveCustomer(CustomerViewModel cust)
        {
            // individual == "1", corporate == "2"
            int id = 2;
            // The incoming customerType is overwritten, so every customer created here is stored
            // with type "2" whatever the caller sent.
            cust.customerType = "2";//corporate

            // The account-type name is read from the type row with key 2 and copied into CTName; a
            // missing row makes .AccountType throw NullReferenceException.
            string customerType = GetCustomerAccountType(id).AccountType;
            // The stored function's result is enumerated and only its first value kept; that
            // number becomes both NubanAccountNumber and ProductAcctNo of the CASA row below.
            string accountNumber = db.GetNubanAccountNumber("1").FirstOrDefault();
            string dob = null;
            bool useSystemDate = false;
            // Ordering by ID descending makes the newest row the source of the next code, so at
            // least one customer must already exist, or FirstOrDefault returns null and the next
            // line throws.
            var lastCustomers = db.ts_Banking_Customers.OrderByDescending(o => o.ID);
            string lastCustCode = lastCustomers.FirstOrDefault().CCode;
            // The code is split after its fourth character: for a last code "XXXX0099" the prefix
            // is "XXXX" and the digits "0099". Non-numeric characters after position four make
            // Convert.ToInt32 throw FormatException.
            string lastDigits = lastCustCode.Substring(4);
            string codePrefix = lastCustCode.Substring(0, 4);
            int nextNumber = Convert.ToInt32(lastDigits) + 1;
            // The incremented number is padded back to the old digit width: "0099" becomes 100 and
            // then "0100". PadLeft never truncates, so "9999" grows to "10000" and the code gets
            // one character longer.
            string custCode = codePrefix + nextNumber.ToString().PadLeft(lastDigits.Length, '0');
            // customerType was set to "2" just above, so this branch is taken and CCDate comes
            // from getSystemDate; dob is assigned but the date-of-birth conversion in the other
            // arm is not reached.
            if (cust.customerType == "1" || cust.customerType == "2")
            {
                useSystemDate = true;
                dob = cust.dateOfBirth;
            }

            // surname, firstname, gender, mobilePhone and email are trimmed and so must be
            // non-null, or Trim throws; othername, title, BVN and residence are stored as given.
            // CCode holds the trimmed code while ShortCode holds it untrimmed.
            ts_Banking_Customers obj_customers = new ts_Banking_Customers
            {
                CCode = custCode.Trim(),
                CusTypeS = cust.customerType.Trim(),
                CTName = customerType.Trim(),
                CCDate = useSystemDate ? getSystemDate() : APIUtil.ConvertDateTimeToCurrentCulture(dob),
                CSName = cust.surname.Trim(),
                CName = cust.othername,
                CFName = cust.firstname.Trim(),
                CTitle = cust.title,
                FingerPrintID = cust.BVN,
                CGender = cust.gender.Trim(),
                CMphone = cust.mobilePhone.Trim(),
                CPEmail = cust.email.Trim(),
                CModeofID = "ID",
                CCOResidence = cust.residence,
                company = "1",
                ShortCode = custCode,
                Approved = true,
                DateApproved = getSystemDate(),
                AccountComplete = true,
                CCategory = "2",
                ApprovedBy = "sys"
            };
            // The alert row is keyed by the customer code in AccountNo, not by the NUBAN number,
            // and uses the untrimmed email and phone.
            ts_Banking_CASAAlerts casaAlerts = new ts_Banking_CASAAlerts
            {
                AccountNo = custCode,
                Email = cust.email,
                Name = string.Format("{0} {1}", cust.surname.Trim(), cust.firstname.Trim()),
                Phone = cust.mobilePhone,
                CoyCode = "1",
                BrCode = ""
            };
            // The alert is committed on its own before the customer is added, so if the customer
            // insert below fails or writes a different number of rows, the alert row stays saved.
            db.ts_Banking_CASAAlerts.Add(casaAlerts);
            db.SaveChanges();
            db.ts_Banking_Customers.Add(obj_customers);
            // SaveChanges here has only the new customer pending (the alert was already saved), so
            // a count of exactly 1 means the customer row was written; any other count skips
            // creating the CASA account.
            if (db.SaveChanges() == 1)
            {
                // othername goes through ?.Trim and the whole name is trimmed again, so with
                // othername null "Surname First " becomes "Surname First" without a trailing
                // space.
                ts_Banking_CASA casa = new ts_Banking_CASA
                {
                    AccountName = string.Format("{0} {1} {2}", cust.surname.Trim(), cust.firstname.Trim(), cust.othername?.Trim()).Trim(),
                    COTCreatedBy = "sys",
                    CoyCode = "1",
                    Approved = true,
                    ApprovedBy = "sys",
                    CurrentAcct = false,
                    DateCreated = getSystemDate(),
                    Email = true,
                    NubanAccountNumber = accountNumber,
                    ProductAcctNo = accountNumber,
                    CustCode = custCode
                };
                db.ts_Banking_CASA.Add(casa);
                db.SaveChanges();
            }

            // The number is returned whether or not the CASA row was created, so a caller cannot
            // tell from the value alone that all three inserts succeeded.
            return accountNumber;
        }

        /// <summary>
        /// The CustomerList stored procedure's result can be enumerated only once, so ToList
        /// materializes it into a list that callers can read repeatedly.
        /// </summary>
        public List<CustomerList_Result1> GetAllCustomers()
        {
            ObjectResult<CustomerList_Result1> customers = db.CustomerList();
            return customers.ToList();

        }


        /// <summary>
        /// Updates email, names and phone of the customer whose trimmed code equals the trimmed
        /// customerCode. It returns false when no customer matches, and otherwise the result of
        /// SaveAll, which is also false when the save writes no rows.
        /// </summary>
        public bool updateCustomer(CustomerViewModel cust)
        {
            // Both sides are trimmed, so stored codes padded with spaces still match. Count and
            // First each run a separate database query against this same filter.
            var cust_exists = db.ts_Banking_Customers.Where(x => x.CCode.Trim() == cust.customerCode.Trim());
            if (cust_exists.Count() == 0)
                return false;

            else
            {

                var customer = cust_exists.First();

                customer.CPEmail = cust.email.Trim();
                customer.CSName = cust.surname.Trim();
                // othername is trimmed without a null check here, so callers must send a non-null
                // value even though saveCustomer accepts null; mobilePhone is stored untrimmed.
                customer.CName = cust.othername.Trim();
                customer.CFName = cust.firstname.Trim();
                customer.CMphone = cust.mobilePhone;

                return SaveAll();

            }

        }


        #endregion Customer Setup

        #region Post transaction Methods

        /// <summary>
        /// Finds the most recent BatchRef, by descending ID, that parses as an int, adds one and
        /// left-pads the result with zeros to ten characters; a latest numeric ref of "0000000041"
        /// gives "0000000042".
        /// </summary>
        private string generateBatchNumber()
        {
            // AsEnumerable moves the TryParse filter into memory, so refs are streamed from the
            // database newest first until one parses. Non-numeric refs, and values too large for
            // int, are skipped.
            var batch = db.ts_Finance_Transaction.OrderByDescending(x => x.ID).Select(x => x.BatchRef).AsEnumerable().FirstOrDefault(x => int.TryParse(x, out _));
            string batchRef = string.Empty;
            int lastBatch;
            if (int.TryParse(batch, out lastBatch))
            {
                batchRef = (lastBatch + 1).ToString();
            }

            // When no ref parses, batchRef stays empty and PadLeft returns "0000000000", so the
            // first batch of an empty or non-numeric table gets ten zeros.
            return batchRef.PadLeft(10, '0');
        }

        /// <summary>
        /// True only when a chart-of-account row has exactly this AccountID; isAccountIdExist and
        /// glAccountNotExistOnBrilabex query the same column.
        /// </summary>
        public bool isAccountNumberValid(string accountNo)
        {
            return db.ts_Finance_ChartOfAccount.Any(x => x.AccountID == accountNo);
        }

        /// <summary>
        /// Both sides are lower-cased in the query, so MIS codes match regardless of case; a null
        /// misCode makes ToLower throw before any query runs.
        /// </summary>
        public bool isMisCodeValid(string misCode)
        {
            return db.ts_Mis_Info.Any(x => x.MisCode.ToLower() == misCode.ToLower());
        }

        /// <summary>
        /// Checks the StaffName column case-insensitively, not a login name; a null username throws
        /// on ToLower.
        /// </summary>
        public bool isUserValid(string username)
        {
            return db.Security_Users.Any(x => x.StaffName.ToLower() == username.ToLower());
        }

        /// <summary>
        /// Exact match on brID, so case and surrounding spaces must agree with the stored branch
        /// ID.
        /// </summary>
        public bool isBranchValid(string branchId)
        {
            return db.ts_CoyBranch.Any(x => x.brID == branchId);
        }

        /// <summary>
        /// Exact match on coyID in ts_CompanyInfo.
        /// </summary>
        public bool isCompanyValid(string coyId)
        {
            return db.ts_CompanyInfo.Any(x => x.coyID == coyId);
        }

        /// <summary>
        /// Writes one balanced transfer as a debit leg on drGLAccount and a credit leg on
        /// crGLAccount, both for the full amount and sharing one generated batch ref. Depending on
        /// postingType it also adds counterparty rows: one per leg for customer to customer, a
        /// debit for customer to GL, a credit for GL to customer. All rows are committed by the
        /// single SaveAll at the end.
        /// </summary>
        public bool doPostings(TransactionViewModel trans)
        {
            // Both type codes must be numeric strings or parsing throws. Parsing and re-printing
            // normalizes the application ID, so a transactionType of "007" becomes "7".
            int postType = Convert.ToInt32(trans.postingType);
            string applicationId = int.Parse(trans.transactionType).ToString();
            DateTime valueDate = getSystemDate();
            // One batch ref is generated per call and stamped on every leg, which ties the debit
            // and credit rows of this posting together.
            string batchRef = generateBatchNumber();
            // Hours and minutes are not zero-padded, so 9:05 is stored as "9:5", unlike the "hh:mm
            // tt" format used by postTransaction.
            string time = DateTime.Now.TimeOfDay.Hours.ToString() +":"+ DateTime.Now.TimeOfDay.Minutes.ToString();
            // No branch matches an unknown postingType, so nothing is added and the final SaveAll
            // returns false.
            if (postType == APIConstants.PostingType.GLToGL)
            {
                // The loop runs twice only to emit the debit leg (i == 0) and then the credit leg
                // (i == 1); that order is also the order the rows are added to the context.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        // LEGTYPE and Description take the debit-side customer account and
                        // narration unless they are blank after trimming, then fall back to the
                        // credit side. Both dr and cr strings must be non-null, since Trim is
                        // called on them.
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = trans.amount, CreditAmt = 0,
                            AccountID = trans.drGLAccount,
                            LEGTYPE = trans.drCustomerAccount.Trim() != string.Empty ? trans.drCustomerAccount : trans.crCustomerAccount,
                            Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                        };
                        // Only added here; nothing is written until SaveAll at the end of the
                        // method.
                        db.ts_Finance_Transaction.Add(finTrans);
                    }
                    else if (i == 1)
                    {
                        // Mirror of the debit leg: the amount moves to CreditAmt, and the
                        // credit-side account and narration are preferred, with the debit side as
                        // the fallback.
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = 0,
                            CreditAmt = trans.amount,
                            AccountID = trans.crGLAccount,
                            LEGTYPE = trans.crCustomerAccount.Trim() != string.Empty ? trans.crCustomerAccount : trans.drCustomerAccount,
                            Description = trans.crNarration.Trim() != string.Empty ? trans.crNarration : trans.drNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);
                    }

                }
            }
            else if (postType == APIConstants.PostingType.CustomerToCustomer)
            {
                // Customer to customer writes the same two ledger legs as GL to GL, plus a
                // counterparty row for each leg so that both customers' accounts see the movement.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = trans.amount,
                            CreditAmt = 0,
                            AccountID = trans.drGLAccount,
                            LEGTYPE = trans.drCustomerAccount.Trim() != string.Empty ? trans.drCustomerAccount : trans.crCustomerAccount,
                            Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);

                        // The debit counterparty row is tied to the ledger leg by the same Ref and
                        // BatchRef; CustCode, ProductCode and Description prefer the debit side
                        // and fall back to the credit side when it is blank.
                        ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                        {
                            Ref = trans.refNumber,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = Convert.ToInt32(trans.transactionType),
                            UserName = trans.postedBy.Trim(),
                            PostDate = valueDate,
                            Branch = trans.sourceBranch,
                            FormNo = trans.refNumber,
                            Coy = trans.companyCode,
                            GLAccountID = trans.drGLAccount,
                            DebitAmount = trans.amount,
                            CreditAmount = 0,
                            IsCleared = true,
                            CustCode = trans.drCustomerAccount.Trim() != string.Empty ? trans.drCustomerAccount : trans.crCustomerAccount,
                            ProductCode = trans.drProductCode.Trim() != string.Empty ? trans.drProductCode : trans.crProductCode,
                            Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                        };
                        db.ts_Finance_CounterpartyTransaction.Add(counter);
                    }
                    else if (i == 1)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = 0,
                            CreditAmt = trans.amount,
                            AccountID = trans.crGLAccount,
                            LEGTYPE = trans.crCustomerAccount.Trim() != string.Empty ? trans.crCustomerAccount : trans.drCustomerAccount,
                            Description = trans.crNarration.Trim() != string.Empty ? trans.crNarration : trans.drNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);

                        // The credit counterparty row mirrors the debit one, using crGLAccount and
                        // preferring the credit-side customer, product code and narration.
                        ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                        {
                            Ref = trans.refNumber,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = Convert.ToInt32(trans.transactionType),
                            UserName = trans.postedBy.Trim(),
                            PostDate = valueDate,
                            Branch = trans.sourceBranch,
                            FormNo = trans.refNumber,
                            Coy = trans.companyCode,
                            GLAccountID = trans.crGLAccount,
                            DebitAmount = 0,
                            CreditAmount = trans.amount,
                            IsCleared = true,
                            CustCode = trans.crCustomerAccount.Trim() != string.Empty ? trans.crCustomerAccount : trans.drCustomerAccount,
                            ProductCode = trans.crProductCode.Trim() != string.Empty ? trans.crProductCode : trans.drProductCode,
                            Description = trans.crNarration.Trim() != string.Empty ? trans.crNarration : trans.drNarration
                        };
                        db.ts_Finance_CounterpartyTransaction.Add(counter);
                    }

                }

            }
            else if (postType == APIConstants.PostingType.CustomerToGL)
            {
                //debit the customer and credit the G/L
                // debit customer
                ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                {
                    Ref = trans.refNumber,
                    BatchRef = batchRef,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = Convert.ToInt32(trans.transactionType),
                    UserName = trans.postedBy.Trim(),
                    PostDate = valueDate,
                    Branch = trans.sourceBranch,
                    FormNo = trans.refNumber,
                    Coy = trans.companyCode,
                    GLAccountID = trans.drGLAccount,
                    DebitAmount = trans.amount,
                    CreditAmount = 0,
                    IsCleared = true,
                    CustCode = trans.drCustomerAccount.Trim(),
                    ProductCode = trans.drProductCode.Trim(),
                    Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                };
                // Only one counterparty row, the customer debit, is added for customer to GL,
                // because the credit lands on a GL account. Its CustCode and ProductCode are taken
                // from the debit side with no fallback.
                db.ts_Finance_CounterpartyTransaction.Add(counter);

                // Both ledger legs are still written here, so the ledger stays balanced while only
                // the customer side gets a counterparty entry.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = trans.amount,
                            CreditAmt = 0,
                            AccountID = trans.drGLAccount,
                            LEGTYPE = trans.drCustomerAccount.Trim() != string.Empty ? trans.drCustomerAccount : trans.crCustomerAccount,
                            Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);


                    }
                    else if (i == 1)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = 0,
                            CreditAmt = trans.amount,
                            AccountID = trans.crGLAccount,
                            LEGTYPE = trans.crCustomerAccount.Trim() != string.Empty ? trans.crCustomerAccount : trans.drCustomerAccount,
                            Description = trans.crNarration.Trim() != string.Empty ? trans.crNarration : trans.drNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);
                    }

                }
            }
            else if (postType == APIConstants.PostingType.GLToCustomer)
            {
                //debit the G/L and credit the customer
                ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                {
                    Ref = trans.refNumber,
                    BatchRef = batchRef,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = Convert.ToInt32(trans.transactionType),
                    UserName = trans.postedBy.Trim(),
                    PostDate = valueDate,
                    Branch = trans.sourceBranch,
                    FormNo = trans.refNumber,
                    Coy = trans.companyCode,
                    GLAccountID = trans.crGLAccount,
                    CreditAmount = trans.amount,
                    DebitAmount = 0,
                    IsCleared = true,
                    CustCode = trans.crCustomerAccount.Trim(),
                    ProductCode = trans.crProductCode.Trim(),
                    Description = trans.crNarration.Trim()
                };
                // The single counterparty row here credits the customer on crGLAccount, and its
                // Description is the trimmed credit narration with no fallback to the debit side,
                // unlike the other branches.
                db.ts_Finance_CounterpartyTransaction.Add(counter);

                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = trans.amount,
                            CreditAmt = 0,
                            AccountID = trans.drGLAccount,
                            LEGTYPE = trans.drCustomerAccount.Trim() != string.Empty ? trans.drCustomerAccount : trans.crCustomerAccount,
                            Description = trans.drNarration.Trim() != string.Empty ? trans.drNarration : trans.crNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);


                    }
                    else if (i == 1)
                    {
                        ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                        {
                            ApplicationID = applicationId,
                            Approved = true,
                            ApprovedBy = trans.approvedBy,
                            BatchRef = batchRef,
                            TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                            TransactionType = int.Parse(trans.transactionType),
                            PostedBy = trans.postedBy.Trim(),
                            PostingTime = time,
                            ValueDate = valueDate,
                            SourceBranch = trans.sourceBranch,
                            DestinationBranch = trans.destinationBranch,
                            Ref = trans.refNumber,
                            Miscode = trans.misCode,
                            sCoyCode = trans.companyCode,
                            NonBrAccountID = trans.chequeNumber,
                            DebitAmt = 0,
                            CreditAmt = trans.amount,
                            AccountID = trans.crGLAccount,
                            LEGTYPE = trans.crCustomerAccount.Trim() != string.Empty ? trans.crCustomerAccount : trans.drCustomerAccount,
                            Description = trans.crNarration.Trim() != string.Empty ? trans.crNarration : trans.drNarration
                        };
                        db.ts_Finance_Transaction.Add(finTrans);

                    }

                }
            }

            // True if any row was written; any exception from a failed insert propagates to the
            // caller instead of producing false.
            return SaveAll();
        }

        /// <summary>
        /// Same test as isAccountNumberValid, written with Count, so it counts every matching row
        /// instead of stopping at the first.
        /// </summary>
        public bool isAccountIdExist(string accountId)
        {
            return db.ts_Finance_ChartOfAccount.Where(x => x.AccountID == accountId).Count() > 0;
        }

        /// <summary>
        /// DbSet.Local holds the entities db is tracking, including ones Added but not yet saved,
        /// which the database query cannot see. Checking it first lets the bulk loop notice a ref
        /// that an earlier item in the same batch already queued. The Local check ignores case with
        /// OrdinalIgnoreCase, and the query side lower-cases both values.
        /// </summary>
        private bool isRefNumberExistInCounterParty(string refNo)
        {
            return db.ts_Finance_CounterpartyTransaction.Local.Any(x => string.Equals(x.Ref, refNo, StringComparison.OrdinalIgnoreCase))
                || db.ts_Finance_CounterpartyTransaction.Any(x => x.Ref.ToLower() == refNo.ToLower());
        }

        /// <summary>
        /// Posts one leg of a transfer: postLegType picks whether the amount goes to DebitAmt or
        /// CreditAmt on glAccount. The caller's refNumber serves as both Ref and BatchRef, so the
        /// legs of one transfer are linked by sending the same ref in separate calls.
        /// </summary>
        public bool postTransaction(TransactionsModel trans)
        {
            int postType = Convert.ToInt32(trans.postingType);
            string applicationId = int.Parse(trans.transactionType).ToString();
            DateTime valueDate = getSystemDate();
            // Twelve-hour format with an AM/PM marker, for example "02:30 PM"; the marker text
            // follows the current culture.
            string time = DateTime.Now.ToString("hh:mm tt");
            // A leg type that equals neither the Debit nor the Credit constant still parses, and
            // then both amounts are zero on every row written below.
            int postLegType = int.Parse(trans.postLegType);

            if (postType == APIConstants.PostingType.GLToGL)
            {

                // GL to GL adds only the ledger row; customerAccount and narration must be
                // non-null, because both are trimmed.
                ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                {
                    ApplicationID = applicationId,
                    Approved = true,
                    ApprovedBy = trans.approvedBy,
                    BatchRef = trans.refNumber,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = int.Parse(trans.transactionType),
                    PostedBy = trans.postedBy.Trim(),
                    PostingTime = time,
                    ValueDate = valueDate,
                    SourceBranch = trans.sourceBranch,
                    Ref = trans.refNumber,
                    Miscode = trans.misCode,
                    sCoyCode = trans.companyCode,
                    DebitAmt = postLegType == APIConstants.PostLegType.Debit ? trans.amount : decimal.Zero,
                    CreditAmt = postLegType == APIConstants.PostLegType.Credit ? trans.amount : decimal.Zero,
                    AccountID = trans.glAccount,
                    LEGTYPE = trans.customerAccount.Trim(),
                    Description = trans.narration.Trim()
                };
                db.ts_Finance_Transaction.Add(finTrans);
            }
            else if (postType == APIConstants.PostingType.CustomerToCustomer)
            {
                ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                {
                    ApplicationID = applicationId,
                    Approved = true,
                    ApprovedBy = trans.approvedBy,
                    BatchRef = trans.refNumber,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = int.Parse(trans.transactionType),
                    PostedBy = trans.postedBy.Trim(),
                    PostingTime = time,
                    ValueDate = valueDate,
                    SourceBranch = trans.sourceBranch,
                    Ref = trans.refNumber,
                    Miscode = trans.misCode,
                    sCoyCode = trans.companyCode,
                    DebitAmt = postLegType == APIConstants.PostLegType.Debit ? trans.amount : decimal.Zero,
                    CreditAmt = postLegType == APIConstants.PostLegType.Credit ? trans.amount : decimal.Zero,
                    AccountID = trans.glAccount,
                    LEGTYPE = trans.customerAccount.Trim(),
                    Description = trans.narration.Trim()
                };
                db.ts_Finance_Transaction.Add(finTrans);

                // Customer to customer adds a counterparty row on every call without a
                // duplicate-ref check, so each leg posted with the same ref gets its own
                // counterparty entry.
                ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                {
                    Ref = trans.refNumber,
                    BatchRef = trans.refNumber,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = Convert.ToInt32(trans.transactionType),
                    UserName = trans.postedBy.Trim(),
                    PostDate = valueDate,
                    Branch = trans.sourceBranch,
                    FormNo = trans.refNumber,
                    Coy = trans.companyCode,
                    GLAccountID = trans.glAccount,
                    DebitAmount = postLegType == APIConstants.PostLegType.Debit ? trans.amount : decimal.Zero,
                    CreditAmount = postLegType == APIConstants.PostLegType.Credit ? trans.amount : decimal.Zero,
                    IsCleared = true,
                    CustCode = trans.customerAccount.Trim(),
                    ProductCode = trans.productCode.Trim(),
                    Description = trans.narration.Trim()
                };
                db.ts_Finance_CounterpartyTransaction.Add(counter);
            }
            else if (postType == APIConstants.PostingType.CustomerToGL ||
                    postType == APIConstants.PostingType.GLToCustomer)
            {
                // Customer to GL and GL to customer share one path, and the leg type alone decides
                // the side, so the same code serves both directions.
                ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                {
                    ApplicationID = applicationId,
                    Approved = true,
                    ApprovedBy = trans.approvedBy,
                    BatchRef = trans.refNumber,
                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                    TransactionType = int.Parse(trans.transactionType),
                    PostedBy = trans.postedBy.Trim(),
                    PostingTime = time,
                    ValueDate = valueDate,
                    SourceBranch = trans.sourceBranch,
                    Ref = trans.refNumber,
                    Miscode = trans.misCode,
                    sCoyCode = trans.companyCode,
                    DebitAmt = postLegType == APIConstants.PostLegType.Debit ? trans.amount : decimal.Zero,
                    CreditAmt = postLegType == APIConstants.PostLegType.Credit ? trans.amount : decimal.Zero,
                    AccountID = trans.glAccount,
                    LEGTYPE = trans.customerAccount.Trim(),
                    Description = trans.narration.Trim()
                };
                db.ts_Finance_Transaction.Add(finTrans);

                // The ref check happens after the ledger row is queued, but that row is in a
                // different set, so it does not affect the result. Only the first leg posted with
                // a given ref gets a counterparty row; a later call for the matching leg finds the
                // ref and adds only its ledger row.
                bool isExist = isRefNumberExistInCounterParty(trans.refNumber);

                if (!isExist)
                {
                    ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                    {
                        Ref = trans.refNumber,
                        BatchRef = trans.refNumber,
                        TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(trans.valueDate),
                        TransactionType = Convert.ToInt32(trans.transactionType),
                        UserName = trans.postedBy.Trim(),
                        PostDate = valueDate,
                        Branch = trans.sourceBranch,
                        FormNo = trans.refNumber,
                        Coy = trans.companyCode,
                        GLAccountID = trans.glAccount,
                        DebitAmount = postLegType == APIConstants.PostLegType.Debit ? trans.amount : decimal.Zero,
                        CreditAmount = postLegType == APIConstants.PostLegType.Credit ? trans.amount : decimal.Zero,
                        IsCleared = true,
                        CustCode = trans.customerAccount.Trim(),
                        ProductCode = trans.productCode.Trim(),
                        Description = trans.narration.Trim()
                    };
                    db.ts_Finance_CounterpartyTransaction.Add(counter);
                }
                
            }
            // Commits the ledger row and any counterparty row together.
            return SaveAll();

        }

        /// <summary>
        /// Posts a batch of legs in one commit, but only when debit and credit totals are equal. It
        /// returns "No data was sent" for an empty input and "Transaction not balance" for an
        /// unbalanced one, with nothing written in either case; otherwise it returns "success" or
        /// "error" from the save. The input is enumerated several times (Any, both sums, First and
        /// the loop).
        /// </summary>
        public string postBulkTransaction(IEnumerable<TransactionsModel> trans)
        {
            string message;
            if (!trans.Any())
            {
                message = "No data was sent";
            }
            else
            {
                //Check that the debit and credit amount are balanced.
                decimal creditAmt = trans.Where(x => x.postLegType == APIConstants.PostLegType.Credit.ToString()).Sum(x => x.amount);
                // Totals compare postLegType as text against each constant's ToString, so a leg
                // whose string differs (for example with padding) counts toward neither total,
                // although int.Parse below still accepts it. Debit legs of 100 against credit legs
                // of 60 and 40 give a difference of 0 and pass.
                decimal debitAmt = trans.Where(x => x.postLegType == APIConstants.PostLegType.Debit.ToString()).Sum(x => x.amount);
                // Either sign of difference gives the same message, so the caller learns only that
                // the batch is out of balance, not which side is larger.
                if ((debitAmt - creditAmt) > 0)
                {
                    message = "Transaction not balance";
                }
                else if ((debitAmt - creditAmt) < 0)
                {
                    message = "Transaction not balance";
                }
                else
                {
                    // The application ID comes from the first leg and is stamped on every row,
                    // while TransactionType is parsed from each leg separately.
                    string applicationId = int.Parse(trans.First().transactionType).ToString();
                    DateTime valueDate = getSystemDate();
                    // System date and posting time are computed once, so all legs of the batch
                    // carry the same value date and time.
                    string time = DateTime.Now.ToString("hh:mm tt");
                    foreach (TransactionsModel transMod in trans)
                    {
                        // Each leg's posting type is evaluated on its own, so one batch can mix GL
                        // and customer legs; a leg of unknown type adds nothing but still counted
                        // toward the balance check.
                        int postingType = Convert.ToInt32(transMod.postingType);
                        int postingLegType = int.Parse(transMod.postLegType);

                        if (postingType == APIConstants.PostingType.GLToGL)
                        {
                            //do g/l to g/l bulk transaction
                            ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                            {
                                ApplicationID = applicationId,
                                Approved = true,
                                ApprovedBy = transMod.approvedBy,
                                BatchRef = transMod.refNumber,
                                TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                                TransactionType = int.Parse(transMod.transactionType),
                                PostedBy = transMod.postedBy.Trim(),
                                PostingTime = time,
                                ValueDate = valueDate,
                                SourceBranch = transMod.sourceBranch,
                                Ref = transMod.refNumber,
                                Miscode = transMod.misCode,
                                sCoyCode = transMod.companyCode,
                                DebitAmt = postingLegType == APIConstants.PostLegType.Debit ? transMod.amount : decimal.Zero,
                                CreditAmt =  postingLegType == APIConstants.PostLegType.Credit ? transMod.amount : decimal.Zero,
                                AccountID = transMod.glAccount,
                                LEGTYPE = transMod.customerAccount.Trim(),
                                Description = transMod.narration.Trim()
                            };
                            db.ts_Finance_Transaction.Add(finTrans);
                        }
                        else if (postingType == APIConstants.PostingType.CustomerToCustomer)
                        {
                            //do customer to customer bulk transaction
                            ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                            {
                                ApplicationID = applicationId,
                                Approved = true,
                                ApprovedBy = transMod.approvedBy,
                                BatchRef = transMod.refNumber,
                                TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                                TransactionType = int.Parse(transMod.transactionType),
                                PostedBy = transMod.postedBy.Trim(),
                                PostingTime = time,
                                ValueDate = valueDate,
                                SourceBranch = transMod.sourceBranch,
                                Ref = transMod.refNumber,
                                Miscode = transMod.misCode,
                                sCoyCode = transMod.companyCode,
                                DebitAmt = postingLegType == APIConstants.PostLegType.Debit ? transMod.amount : decimal.Zero,
                                CreditAmt = postingLegType == APIConstants.PostLegType.Credit ? transMod.amount : decimal.Zero,
                                AccountID = transMod.glAccount,
                                LEGTYPE = transMod.customerAccount.Trim(),
                                Description = transMod.narration.Trim()
                            };
                            db.ts_Finance_Transaction.Add(finTrans);

                            ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                            {
                                Ref = transMod.refNumber,
                                BatchRef = transMod.refNumber,
                                TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                                TransactionType = Convert.ToInt32(transMod.transactionType),
                                UserName = transMod.postedBy.Trim(),
                                PostDate = valueDate,
                                Branch = transMod.sourceBranch,
                                FormNo = transMod.refNumber,
                                Coy = transMod.companyCode,
                                GLAccountID = transMod.glAccount,
                                DebitAmount = postingLegType == APIConstants.PostLegType.Debit ? transMod.amount : decimal.Zero,
                                CreditAmount = postingLegType == APIConstants.PostLegType.Credit ? transMod.amount : decimal.Zero,
                                IsCleared = true,
                                CustCode = transMod.customerAccount.Trim(),
                                ProductCode = transMod.productCode.Trim(),
                                Description = transMod.narration.Trim()
                            };
                            db.ts_Finance_CounterpartyTransaction.Add(counter);
                        }
                        else if (postingType == APIConstants.PostingType.CustomerToGL ||
                                postingType == APIConstants.PostingType.GLToCustomer)
                        {
                            // Because Local includes counterparty rows added earlier in this loop,
                            // with two legs sharing ref "R1", the first adds a counterparty row
                            // and the second finds "R1" and skips it.
                            bool isExist = isRefNumberExistInCounterParty(transMod.refNumber);
                            //do customer to g/l and g/l to customer
                            ts_Finance_Transaction finTrans = new ts_Finance_Transaction
                            {
                                ApplicationID = applicationId,
                                Approved = true,
                                ApprovedBy = transMod.approvedBy,
                                BatchRef = transMod.refNumber,
                                TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                                TransactionType = int.Parse(transMod.transactionType),
                                PostedBy = transMod.postedBy.Trim(),
                                PostingTime = time,
                                ValueDate = valueDate,
                                SourceBranch = transMod.sourceBranch,
                                Ref = transMod.refNumber,
                                Miscode = transMod.misCode,
                                sCoyCode = transMod.companyCode,
                                DebitAmt = postingLegType == APIConstants.PostLegType.Debit ? transMod.amount : decimal.Zero,
                                CreditAmt = postingLegType == APIConstants.PostLegType.Credit ? transMod.amount : decimal.Zero,
                                AccountID = transMod.glAccount,
                                LEGTYPE = transMod.customerAccount.Trim(),
                                Description = transMod.narration.Trim()
                            };
                            db.ts_Finance_Transaction.Add(finTrans);

                            if (!isExist)
                            {
                                //add counterparty transactions
                                ts_Finance_CounterpartyTransaction counter = new ts_Finance_CounterpartyTransaction
                                {
                                    Ref = transMod.refNumber,
                                    BatchRef = transMod.refNumber,
                                    TransactionDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                                    TransactionType = Convert.ToInt32(transMod.transactionType),
                                    UserName = transMod.postedBy.Trim(),
                                    PostDate = valueDate,
                                    Branch = transMod.sourceBranch,
                                    FormNo = transMod.refNumber,
                                    Coy = transMod.companyCode,
                                    GLAccountID = transMod.glAccount,
                                    DebitAmount = postingLegType == APIConstants.PostLegType.Debit ? transMod.amount : decimal.Zero,
                                    CreditAmount = postingLegType == APIConstants.PostLegType.Credit ? transMod.amount : decimal.Zero,
                                    IsCleared = true,
                                    CustCode = transMod.customerAccount.Trim(),
                                    ProductCode = transMod.productCode.Trim(),
                                    Description = transMod.narration.Trim()
                                };
                                db.ts_Finance_CounterpartyTransaction.Add(counter);
                            }

                        }
                    }

                    // Every row from the loop is saved in this one SaveChanges, which Entity
                    // Framework wraps in a single database transaction, so a failure leaves none
                    // of the batch written.
                    if (db.SaveChanges() > 0)
                    {
                        return "success";
                    }
                    else
                    {
                        return "error";
                    }

                }
            }
            return message;
        }

        /// <summary>
        /// Builds "REF" plus seven digits from the highest APIRawTransactions ID plus one. The
        /// nullable cast makes Max return null on an empty table, and GetValueOrDefault turns that
        /// into 0, so the first ref is built from 1.
        /// </summary>
        private string GenerateControlRefNo()
        {
            string Ref = "0000000";
            int maxId = db.APIRawTransactions.Max(x => (int?)x.ID).GetValueOrDefault();
            // Prefixing seven zeros guarantees at least seven characters: a max ID of 41 gives
            // "000000042", whose last seven characters make "REF0000042".
            Ref = Ref + (maxId + 1);
            return "REF" + APIUtil.Right(Ref, 7);
        }

        /// <summary>
        /// Stores each leg as an APIRawTransaction with no balance or account checks, all sharing
        /// one control ref so the batch can be read back as a unit. It returns "Success" or
        /// "error"; the capital S differs from postBulkTransaction's "success", so callers
        /// comparing strings must use the right one.
        /// </summary>
        public string postRawBulkTransaction(IEnumerable<TransactionsModel> trans)
        {
            string message = string.Empty;
            // First throws InvalidOperationException on an empty input, so callers must send at
            // least one leg; its transaction type sets ApplicationId for the whole batch.
            string applicationId = int.Parse(trans.First().transactionType).ToString();
            DateTime valueDate = getSystemDate();
            // Generated once before the loop, so every raw row in this call gets the same
            // ControlRef.
            string controlRefNo = GenerateControlRefNo();

            foreach (TransactionsModel transMod in trans)
            {
                // Values are copied as sent, without trimming; only transactionType is parsed, so
                // a non-numeric type throws before anything is saved.
                APIRawTransaction raw = new APIRawTransaction
                {
                    TransactionType = int.Parse(transMod.transactionType),
                    ApplicationId = applicationId,
                    Narration = transMod.narration,
                    RefNumber = transMod.refNumber,
                    Amount = transMod.amount,
                    GLAccount = transMod.glAccount,
                    PostedBy = transMod.postedBy,
                    ApprovedBy = transMod.approvedBy,
                    SourceBranch = transMod.sourceBranch,
                    MISCOde = transMod.misCode,
                    CustomerAccount = transMod.customerAccount,
                    CompanyCode = transMod.companyCode,
                    CustomerCode = transMod.customerCode,
                    ProductCode = transMod.productCode,
                    IsCustomer = transMod.isCustomer,
                    PostLegType = transMod.postLegType,
                    ValueDate = APIUtil.ConvertDateTimeToCurrentCulture(transMod.valueDate),
                    DateCreated = valueDate,
                    ControlRef =controlRefNo
                };
                db.APIRawTransactions.Add(raw);

            }
            // All raw rows are committed in one SaveChanges.
            if (db.SaveChanges() > 0)
            {
                return "Success";
            }
            else
            {
                return "error";
            }
        }

        /// <summary>
        /// Negation of the chart-of-account lookup: true means no row has this AccountID.
        /// </summary>
        public bool glAccountNotExistOnBrilabex(string glAccount)
        {
            return !db.ts_Finance_ChartOfAccount.Any(x => x.AccountID == glAccount);
        }
        #endregion Post transaction Methods

        #region Loan Processing

        /// <summary>
        /// Looks up a membership user by user name, ignoring case, and returns the stored password
        /// and salt with the user's name and ID, or null when no user matches.
        /// </summary>
        public MembershipViewModel GetUser(LoginModel model)
        {
            // Joins aspnet_Users to aspnet_Membership on UserId in loanDB, so a user without a
            // membership row is not returned; a null userName throws on ToLower.
            var users = loanDB.aspnet_Users.Join(loanDB.aspnet_Membership, u => u.UserId, m => m.UserId, (u, m) => new { u, m }).Where(h => h.u.UserName.ToLower() == model.userName.ToLower()).Select(h => new MembershipViewModel { password = h.m.Password, passwordSalt = h.m.PasswordSalt, userName = h.u.UserName, userId = h.u.UserId });

            // Count and First each run a query, so the filtered join executes twice when a user is
            // found.
            if (users.Count() > 0)
            {
                return users.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns approved, not disapproved loans whose TempRisk is true, joined to their
        /// customers by customer code.
        /// </summary>
        public IEnumerable<LoanViewModel> GetLoanLeases()
        {

            // The result is a deferred query over loanDB, so it runs only when the caller
            // enumerates it, and runs again on each enumeration; the context must still be alive
            // then.
            return (from cust in loanDB.ts_Banking_Customers
                    join ln in loanDB.ts_Banking_LoanLease on cust.CCode equals ln.CustCode
                    where (ln.Approved == true && ln.Disapprove == false && ln.TempRisk == true)
                    select new LoanViewModel
                    {
                        // The casts turn nullable columns into plain values, so a matching loan
                        // with a null EffectDate, Installments, Principal, Rate, Tenor or
                        // TerminalDate makes materialization throw instead of yielding that loan.
                        CCCode = cust.CCode,
                        CFName = cust.CFName,
                        CSName = cust.CSName,
                        CName = cust.CName,
                        currentAccount = ln.CurrentAcct,
                        effectiveDate = (DateTime)ln.EffectDate,
                        installment = (int)ln.Installments,
                        LoanId = ln.ID,
                        openingComment = ln.OpeningComment,
                        outstandingPrincipal = ln.OutstandingPrincipal,
                        principal = (decimal)ln.Principal,
                        productName = ln.ProductName,
                        rate = (decimal)ln.Rate,
                        RefNumber = ln.ProductAcctNo,
                        Tenor = (int)ln.Tenor,
                        TerminalDate = (DateTime)ln.TerminalDate
                    });


        }

        /// <summary>
        /// Fetches one loan by ID with the same customer join but without the approval filter, so
        /// pending and disapproved loans are returned too.
        /// </summary>
        public LoanViewModel GetLoanLease(int id)
        {

            // FirstOrDefault returns null when no loan has this ID or its customer code has no
            // matching customer; the same non-null casts as GetLoanLeases apply.
            return (from cust in loanDB.ts_Banking_Customers
                    join ln in loanDB.ts_Banking_LoanLease on cust.CCode equals ln.CustCode
                    where ln.ID == id
                    select new LoanViewModel
                    {
                        CCCode = cust.CCode,
                        CFName = cust.CFName,
                        CSName = cust.CSName,
                        CName = cust.CName,
                        currentAccount = ln.CurrentAcct,
                        effectiveDate = (DateTime)ln.EffectDate,
                        installment = (int)ln.Installments,
                        LoanId = ln.ID,
                        openingComment = ln.OpeningComment,
                        principal = (decimal)ln.Principal,
                        productName = ln.ProductName,
                        rate = (decimal)ln.Rate,
                        RefNumber = ln.ProductAcctNo,
                        Tenor = (int)ln.Tenor,
                        TerminalDate = (DateTime)ln.TerminalDate
                    }).FirstOrDefault();


        }

        /// <summary>
        /// Calls the credit-status stored procedure for the BVN on db and maps only its first row,
        /// returning null when the procedure yields no rows.
        /// </summary>
        public LoanBVNViewModel GetLoanLeaseBVN(string BVN)
        {
            ObjectResult<spd_Banking_CreditStatusByBVN_Result> query = db.spd_Banking_CreditStatusByBVN(BVN);
            // Select and FirstOrDefault run in memory over the procedure's result, and reading the
            // first row stops the enumeration.
            return query.Select(cust => new LoanBVNViewModel
                {
                    BVN=cust.BVN,
                    Customer=cust.Customer,
                    EffectiveDate=cust.EffectiveDate,
                    OutstandingPrincipal=cust.OutstandingPrincipal,
                    ProductAcctNo=cust.ProductAcctNo,
                    Rate=cust.Rate,
                    Tenor=cust.Tenor,
                    TerminalDate=cust.TerminalDate,
                    Amount_Disbused = cust.Amount_Disbused,
                    Defaulted_Amount = cust.Defaulted_Amount,
                    Penal_Charge = cust.Penal_Charge
                }).FirstOrDefault();
        }

        /// <summary>
        /// Returns the repayment schedule rows for the account number, materialized because a
        /// stored-procedure result can be read only once.
        /// </summary>
        public List<spd_ViewRepaymentSchedule_Result2> GetRepaymentSchedule(string AccountNo)
        {
            return db.spd_ViewRepaymentSchedule(AccountNo).ToList();
        }
        /// <summary>
        /// Passes the application fields straight to the loan-application stored procedure and
        /// returns its integer result unchanged.
        /// </summary>
        public int LoanApplication(LoanApplicationModel trans)
        {
            int result = db.spd_LoanAccountApplication(trans.Customer, trans.Amount, trans.Tenor, trans.Rate, trans.EffectiveDate, trans.PaymentFrequency, trans.ProductType);
            return result;
        }
        /// <summary>
        /// Returns the integer result of the customer-code stored procedure as is.
        /// </summary>
        public int GenerateCustCode(string customerId)
        {
            return db.sp_GenerateCustCode(customerId);
        }
        /// <summary>
        /// Materializes the loan-statement procedure's rows for the account.
        /// </summary>
        public List<sp_LoanStatementforAPI_Result> GetLoanStatement(string AccountNo)
        {
            var results = db.sp_LoanStatementforAPI(AccountNo);
            return results.ToList();
        }
        /// <summary>
        /// Finds the loan by primary key in loanDB and returns false only when it does not exist;
        /// otherwise it records the decision and returns true without checking how many rows
        /// SaveChanges wrote.
        /// </summary>
        public bool ApproveOrDisapproveLoan(LoanApprovalModel loan)
        {
            var record = loanDB.ts_Banking_LoanLease.Find(loan.loanId);
            if (record == null)
                return false;
            // An approvalType of 1 approves; every other value takes the disapprove path.
            if (loan.approvalType == 1)
            {
                record.ApprovalComment = loan.approvalComment;
                record.Approved = true;
                record.ApprovedBy = loan.approvedBy;
                // Unlike the rest of this repository, the approval date uses UtcNow rather than
                // the finance current date.
                record.DateApproved = DateTime.UtcNow;
            }

            else
            {
                // Disapproving sets only the comment and the Disapprove flag; Approved is left as
                // it was, so both flags can end up true, which removes the loan from
                // GetLoanLeases.
                record.ApprovalComment = loan.approvalComment;
                record.Disapprove = true;
            }
            loanDB.SaveChanges();

            return true;
        }
        #endregion Loan Processing

        #endregion
    }
}
