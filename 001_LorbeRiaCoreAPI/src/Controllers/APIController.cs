/*
 * Exposes an HTTP API under api/v1 that reads and writes customer, loan, ledger-posting, lookup
 * and user data by forwarding each request to an injected repository. Every action first runs the
 * same gate. It reads a header name and an expected value from appSettings, then answers 400 if
 * the header is missing or its first value differs. Only after that does it validate input or call
 * the repository. Most lookup actions turn a null, false or empty repository answer into 404 and a
 * hit into 302 (Found). The customer, posting and loan-application writes answer 201 on success.
 * Repository exceptions become a 500 whose message comes from APIUtil.FormatException.
 */
using LorbeRia.Repository.Interfaces;
using LorbeRia.Repository.Utils;
using LorbeRia.Repository.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.Description;

namespace LorbeRia.CoreAPI.Controllers
{
    /// <summary>
    /// Every route below is relative to api/v1, so "customers" is served at api/v1/customers.
    /// Several actions share the names Get and GetLoanLease, and Web API tells them apart only by
    /// their attribute route templates.
    /// </summary>
    [RoutePrefix("api/v1")]
    public class APIController : ApiController
    {
        /// <summary>
        /// The only data source for every action. It is set once by the constructor and never
        /// reassigned, so all the checks and writes in one request go through the same repository
        /// instance.
        /// </summary>
        private IBrilabexAPIRepository repository;
        /// <summary>
        /// The repository arrives through the constructor from whatever dependency resolver Web API
        /// is configured with. With no parameterless constructor, the controller cannot be
        /// activated unless a resolver can supply this interface.
        /// </summary>
        public APIController(IBrilabexAPIRepository _repository)
        {
            // The controller keeps the supplied instance as given and never creates or disposes
            // one itself.
            repository = _repository;
        }
        /// <summary>
        /// The template has no {AccountNo} placeholder, so Web API binds the simple string
        /// parameter from the query string, for example api/v1/loanstatement?AccountNo=1001.
        /// </summary>
        [Route("loanstatement")]
        [HttpGet]
        public HttpResponseMessage GetLoanStatement(string AccountNo)
        {
            // strError stays empty unless the catch block fills it. That empty value is what
            // selects the generic "An unknown error occured" text in the 500 response.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            // The header name is read from the ApiTokenHeaderKey appSetting on the line above. If
            // that setting is absent, the indexer yields null and ToString throws outside the try
            // block, so the exception leaves this method instead of becoming the JSON 500 below.
            IEnumerable<string> headerValues;
            // TryGetValues returns false when no header of that name was sent. The out collection
            // is only usable after a true result, which is why this test must run before
            // FirstOrDefault.
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            // A missing header gets 400, and the message names the header the caller has to add.
            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            // Only the first value is compared. Extra values sent under the same header name are
            // ignored, whether or not they match.
            var appValue = headerValues.FirstOrDefault();

            // String inequality in C# is ordinal and case-sensitive. A header value "abc" against
            // a configured "ABC" therefore fails and returns the 400 below.
            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            // Only the repository call and the response building sit inside the try. Any exception
            // they raise is turned into the 500 response in the catch.
            try
            {
                // The account number is passed to the repository exactly as bound, with no
                // trimming or blank check in this action.
                var result = repository.GetLoanStatement(AccountNo);
                // Count() runs here and again on the next line, so a lazily evaluated sequence may
                // be enumerated twice. A null result makes Count throw ArgumentNullException,
                // which the catch turns into a 500.
                if (result.Count() == 0) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "No record found" });
                // A hit is answered with HttpStatusCode.Found (302), not 200, so clients must
                // treat a 302 with a body as success. The statement rows go out under the key
                // "customers", with their number in Result_Count.
                return Request.CreateResponse(HttpStatusCode.Found, new { Result_Count = result.Count(), customers = result });
            }
            catch (Exception ex)
            {
                // FormatException turns the caught exception into the text sent back to the
                // caller.
                strError = APIUtil.FormatException(ex);
                // If FormatException yields an empty string, the fixed fallback text is sent
                // instead. Any other value, including internal exception detail, goes to the
                // client as is.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Same gate and response shape as the loan statement action, but with no input. The whole
        /// customer set from GetAllCustomers comes back in one response, with no paging or
        /// filtering here.
        /// </summary>
        [Route("customers")]
        [HttpGet]
        public HttpResponseMessage Get()
        {
            // Starts empty and is only filled in the catch, as in every action of this controller.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            // Same header gate as above. Each action repeats it inline, so a change to the token
            // rule has to be made in every action.
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // The repository call is inside the try, so a data-access failure becomes a 500
                // rather than an unhandled error.
                var result = repository.GetAllCustomers();
                // An empty customer set is answered with 404 and an Error body, not with an empty
                // list under 302.
                if (result.Count() == 0) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "No record found" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Result_Count = result.Count(), customers = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// ResponseType only describes the response for API description and help pages. The body
        /// actually returned is an anonymous object with Error and Message.
        /// </summary>
        [ResponseType(typeof(Entities.DataStore.ts_Banking_Customers))]
        [HttpPost]
        [Route("customer/add")]
        public HttpResponseMessage postCustomer([FromBody]CustomerViewModel cust)
        {
            // strError is read only by the final 500 return, after the try/catch.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            // Checks run in a fixed order and stop at the first failure. A body missing both BVN
            // and firstname reports only "Customer BVN". The null test on cust must come first
            // because every later check reads its members.
            if (cust == null || string.IsNullOrWhiteSpace(cust.BVN))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer BVN" });

            // These messages carry just the missing field's label, such as "First Name", rather
            // than a sentence.
            if (string.IsNullOrWhiteSpace(cust.firstname))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "First Name" });

            if (string.IsNullOrWhiteSpace(cust.gender))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Gender" });

            if (string.IsNullOrWhiteSpace(cust.surname))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Surname" });
            // othername is mandatory on create, so a customer without one is rejected with 400
            // before the repository is called.
            if (string.IsNullOrWhiteSpace(cust.othername))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Othername" });

            // The mobile phone is only tested for being non-blank; its format is not checked here.
            if (string.IsNullOrWhiteSpace(cust.mobilePhone))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer mobile phone must be supplied" });

            // The || short-circuits, so Trim never runs on a null or blank email. Only the trimmed
            // text is validated; cust.email itself is not changed and reaches saveCustomer
            // untrimmed.
            if (string.IsNullOrWhiteSpace(cust.email) || !APIUtil.IsValidEmail(cust.email.Trim()))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "A valid email is required" });

            // Title, status and residence are checked for presence only, and any non-blank value
            // passes.
            if (string.IsNullOrWhiteSpace(cust.title))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer title e.g Mr/Mrs" });

            if (string.IsNullOrWhiteSpace(cust.CMStatus))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer Status" });

            if (string.IsNullOrWhiteSpace(cust.residence))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer Residence" });

            // The try covers only saveCustomer. All field checks above have already returned 400
            // for bad input.
            try
            {
                // saveCustomer's string result is treated as the new account number, and a
                // non-blank value is the only success signal.
                var accountNumber = repository.saveCustomer(cust);
                // A null or blank account number with no exception skips this return and falls
                // through to the 500 below, with the generic message because strError is still
                // empty.
                if (!string.IsNullOrWhiteSpace(accountNumber))
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Customer details has been successfully created with Account Number:  "+accountNumber });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
            }
            // This single exit covers both failures: a thrown exception, with FormatException
            // text, and a blank account number, with the fallback text.
            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

        }

        /// <summary>
        /// As with create, ResponseType is description-only. Update requires just customerCode,
        /// mobilePhone and email, and the remaining view-model fields go to the repository
        /// unchecked.
        /// </summary>
        [ResponseType(typeof(Entities.DataStore.ts_Banking_Customers))]
        [HttpPost]
        [Route("customer/update")]
        public HttpResponseMessage updateCustomer([FromBody]CustomerViewModel cust)
        {
            // Filled only by the catch below and read only by the final 500 return.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            // customerCode identifies the record to update. The null test on cust comes first so
            // that the member access cannot throw.
            if (cust == null || string.IsNullOrWhiteSpace(cust.customerCode))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer code must be supplied" });

            if (string.IsNullOrWhiteSpace(cust.mobilePhone))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer mobile phone must be supplied" });

            // Blank and malformed emails get different messages, because blankness is tested here
            // before the format test.
            if (string.IsNullOrWhiteSpace(cust.email))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer email must be supplied" });

            // Reaching this line guarantees email is non-null, so Trim cannot throw. As on create,
            // only the trimmed copy is validated.
            if (!APIUtil.IsValidEmail(cust.email.Trim()))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "A valid email is required" });

            try
            {
                // updateCustomer returns a boolean. true is the only path to success.
                var isUpdated = repository.updateCustomer(cust);
                // A successful update is also answered with 201 (Created), the same status the
                // create action uses.
                if (isUpdated)
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Customer details has been successfully updated" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
            }
            // A false result with no exception arrives here with an empty strError and so returns
            // the generic 500 text.
            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

        }

        /// <summary>
        /// Validates a ledger posting in two stages and calls doPostings only when every check
        /// passes. The first stage checks field presence locally. The second checks that accounts,
        /// users, branch, misCode and company exist through the repository. Missing fields and
        /// failed lookups are answered with 404; only the decimal-format check uses 400.
        /// </summary>
        [HttpPost]
        [Route("transaction/add")]
        public HttpResponseMessage savePostings([FromBody]TransactionViewModel trans)
        {
            // strError is filled only if one of the repository calls in the try throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });


            // && binds tighter than ||, so this reads trans == null || (both narrations null). At
            // least one narration must be present. For example, crNarration "Fee" with drNarration
            // null passes.
            if (trans == null || trans.crNarration == null && trans.drNarration == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Narration can not be empty" });
            // Catches narrations that are present but blank. crNarration " " with drNarration null
            // passes the line above but fails here.
            if (string.IsNullOrWhiteSpace(trans.crNarration) && string.IsNullOrWhiteSpace(trans.drNarration)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Narration can not be empty" });

            // Zero and negative amounts are rejected. An amount of 0 returns 404 with this message
            // before the decimal-format test runs.
            if (trans.amount <= decimal.Zero) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Transaction amount must be greater than zero" });
            // isDecimal is given the amount's own ToString text, so this check sees the current
            // culture's formatting of the value.
            if (!APIUtil.isDecimal(trans.amount.ToString())) return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Transaction amount must be a decimal value" });


            // The null and blank tests on misCode return the same message, so a client cannot tell
            // the two cases apart from the response.
            if (trans.misCode == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "misCode parameter is required" });
            if (string.IsNullOrWhiteSpace(trans.misCode)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "misCode parameter is required" });

            // Only presence is checked. Any non-blank postingType passes to the repository.
            if (string.IsNullOrWhiteSpace(trans.postingType)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "postingType parameter not found in the request" });


            // A null in either GL account field ends the request here. The next line applies the
            // blank test to both accounts.
            if (trans.crGLAccount == null || trans.drGLAccount == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Credit GL Account number is required" });
            if (string.IsNullOrWhiteSpace(trans.crGLAccount) || string.IsNullOrWhiteSpace(trans.drGLAccount)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Both Credit and Debit GL Account number is required" });

            // Both the poster and the approver are required. Their names are later checked with
            // the same isUserValid lookup.
            if (trans.postedBy == null || trans.approvedBy == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Both PostedBy and ApprovedBy fields are required" });
            if (string.IsNullOrWhiteSpace(trans.postedBy) || string.IsNullOrWhiteSpace(trans.approvedBy)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Both PostedBy and ApprovedBy fields are required" });


            // sourceBranch is required here and later looked up with isBranchValid.
            if (trans.sourceBranch == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Source branch is required" });
            if (string.IsNullOrWhiteSpace(trans.sourceBranch)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Source branch is required" });




            // The repository checks run in a fixed order and stop at the first miss: credit
            // account, debit account, poster, approver, branch, misCode, company. A request with a
            // bad debit account and a bad branch reports only the debit account.
            try
            {
                // The rejected account id is echoed at the start of the message, so the caller can
                // see which of the two GL accounts failed.
                if (!repository.isAccountIdExist(trans.crGLAccount))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.crGLAccount + " was not found in Brilabex Application" });
                }
                // isAccountIdExist is the same repository check exposed on its own by the
                // isAccountIdExist route.
                if (!repository.isAccountIdExist(trans.drGLAccount))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.drGLAccount + " was not found in Brilabex Application" });
                }

                // Poster and approver are checked separately, each echoing its own name. Nothing
                // here stops the same user from filling both roles.
                if (!repository.isUserValid(trans.postedBy))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.postedBy + " was not found in Brilabex Application" });
                }
                if (!repository.isUserValid(trans.approvedBy))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.approvedBy + " was not found in Brilabex Application" });
                }
                // Branch and misCode are checked only after both users, so their messages appear
                // only once the accounts and users are all valid.
                if (!repository.isBranchValid(trans.sourceBranch)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "The supplied source branch was not found in Brilabex" });
                if (!repository.isMisCodeValid(trans.misCode)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "MisCode not found in Brilabex" });
                // companyCode has no local presence check, so it reaches isCompanyValid as given,
                // including null or blank.
                if (!repository.isCompanyValid(trans.companyCode)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Company code not found in Brilabex" });

                // doPostings runs only after all seven repository checks succeed. A false result
                // with no exception falls through to the generic 500 below.
                var isPosted = repository.doPostings(trans);
                if (isPosted)
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Operation was successful" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
            }
            // The single failure exit shared by a thrown exception and a false doPostings result.
            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

        }


        /// <summary>
        /// Creates a loan application after presence checks on the body. As in the posting action,
        /// most missing fields are answered with 404, and only the decimal-format check uses 400.
        /// </summary>
        [HttpPost]
        [Route("loanapplication/add")]
        public HttpResponseMessage ApplyforLoan([FromBody]LoanApplicationModel trans)
        {
            // Used only by the final 500 return, after the repository call.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });


            // A null body and a missing Amount share the "Amount can not be empty" message. The
            // null test on trans must come first because every later check reads its members.
            if (trans == null || trans.Amount == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Amount can not be empty" });
            // Customer is checked before the amount's sign, so a body with no customer and a
            // negative amount reports only the customer.
            if (string.IsNullOrWhiteSpace(trans.Customer)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Customer can not be empty" });

            // Amounts of zero or below are rejected. An Amount of 0 returns 404 with the "greater
            // than zero" message.
            if (trans.Amount <= decimal.Zero) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Transaction amount must be greater than zero" });
            // The format test runs on the amount's ToString text, after the sign check has passed.
            if (!APIUtil.isDecimal(trans.Amount.ToString())) return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Transaction amount must be a decimal value" });

            // Only presence is checked. The date format in the message is not enforced in this
            // method.
            if (trans.EffectiveDate == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Effective date is required and should be in this format:2020-10-13" });
            // PaymentFrequency and ProductType are tested for being non-blank only; their values
            // are not matched against any list here.
            if (string.IsNullOrWhiteSpace(trans.PaymentFrequency)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Payment frequency is required" });

            if (string.IsNullOrWhiteSpace(trans.ProductType)) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Product type not found in the request" });


            // Rate and Tenor are checked for null only, with no range test, so a Rate of 0 or a
            // Tenor of 0 passes to the repository.
            if (trans.Rate == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Rate is required" });
            if (trans.Tenor == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Tenor field is required" });



            try
            {

                // LoanApplication returns a row count, not an entity or a flag.
                var rowsAffected = repository.LoanApplication(trans);
                // Any non-zero count counts as success, negative values included. A count of 0
                // with no exception falls through to the generic 500.
                if (rowsAffected != 0)
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Loan application was successful" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
            }
            // Reached when LoanApplication throws (message from FormatException) or when it
            // reports zero rows (fallback text).
            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

        }

        /// <summary>
        /// id is bound from the route segment as an int. A null repository result returns 404.
        /// Success returns a fixed Result_Count of 1 and the record under the key
        /// ts_Banking_CustomerAccountType.
        /// </summary>
        [Route("customeraccounttype/{id}")]
        [HttpGet]
        public HttpResponseMessage GetAccountType(int id)
        {
            // strError is only set when GetCustomerAccountType throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // The int route value goes straight to the repository; negative and zero ids are
                // not rejected here.
                var result = repository.GetCustomerAccountType(id);
                if (result == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "No record found" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Result_Count = 1, Error = false, ts_Banking_CustomerAccountType = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }



        /// <summary>
        /// An overload of Get, chosen only by the isAccountIdExist/{accountId} template. It maps
        /// the repository's boolean to 404 or 302 and returns no account data, only Error and
        /// Message.
        /// </summary>
        [Route("isAccountIdExist/{accountId}")]
        [HttpGet]
        public HttpResponseMessage Get(string accountId)
        {
            // Filled in the catch if isAccountIdExist throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // Calls the same check the posting action uses on both GL accounts, so the two
                // always agree for the same id.
                var result = repository.isAccountIdExist(accountId);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Accont Number dose not Exist" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "Account Number Exist" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }


        [Route("isTransactionTypeValid/{transactionType}")]
        [HttpGet]
        public HttpResponseMessage Get(int transactionType)
        {
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "Transaction Type is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Calls isAccountNumberValid, a separate repository check from the isAccountIdExist used
        /// by the account-id route and by postings.
        /// </summary>
        [Route("isAccountNumberValid/{accountNo}")]
        [HttpGet]
        public HttpResponseMessage GetisAccountNumberValid(string accountNo)
        {
            // Set only in the catch below.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // The boolean result decides the status: false gives 404 and true gives 302. Both
                // carry only a message.
                var result = repository.isAccountNumberValid(accountNo);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid Account Number" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "Account Number is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Exposes the same misCode lookup the posting action runs before doPostings.
        /// </summary>
        [Route("isMisCodeValid/{misCode}")]
        [HttpGet]
        public HttpResponseMessage GetisMisCodeValid(string misCode)
        {
            // Filled only if the misCode lookup throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // The route value is passed through untrimmed, so surrounding whitespace reaches
                // the lookup.
                var result = repository.isMisCodeValid(misCode);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid isMisCodeValid" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "isMisCodeValid is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }



        /// <summary>
        /// Looks up loan or lease data by BVN taken from the route segment. A null repository
        /// result returns 404; otherwise the data goes out under the key "result".
        /// </summary>
        [Route("GetLoanLeaseBVN/{BVN}")]
        [HttpGet]
        public HttpResponseMessage GetLoanLeaseBVN(string BVN)
        {
            // Set only in the catch below.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                var result = repository.GetLoanLeaseBVN(BVN);
                // Only null counts as not found. Whatever non-null value GetLoanLeaseBVN returns
                // is sent as a hit.
                if (result == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid LoanLease bvn " });

                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, result = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Unlike loanstatement, the account number comes from a route segment here, not from the
        /// query string.
        /// </summary>
        [Route("GetRepaymentSchedule/{AccountNo}")]
        [HttpGet]
        public HttpResponseMessage GetRepaymentSchedule(string AccountNo)
        {
            // Filled only when GetRepaymentSchedule throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                var result = repository.GetRepaymentSchedule(AccountNo);
                // Only a null result gives 404. A non-null but empty schedule is still sent with
                // 302.
                if (result == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid Account No " });

                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, result = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }



        /// <summary>
        /// Exposes the same branch lookup the posting action applies to sourceBranch.
        /// </summary>
        [Route("isBranchValid/{branchId}")]
        [HttpGet]
        public HttpResponseMessage GetisBranchValid(string branchId)
        {
            // strError stays empty unless isBranchValid throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // branchId is a string route value passed through unchanged.
                var result = repository.isBranchValid(branchId);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid branchId" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "branchId is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Exposes the same company lookup the posting action applies to companyCode.
        /// </summary>
        [Route("isCompanyValid/{coyId}")]
        [HttpGet]
        public HttpResponseMessage GetisCompanyValid(string coyId)
        {
            // Set only in the catch below.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // A true result gives 302 and a false result gives 404.
                var result = repository.isCompanyValid(coyId);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid company Id" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "company Id is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }
        /// <summary>
        /// Maps the repository's boolean for the GL account: true gives 302 and false gives 404.
        /// </summary>
        [Route("glAccountNotExistOnBrilabex/{glAccount}")]
        [HttpGet]
        public HttpResponseMessage GetglAccountNotExistOnBrilabex(string glAccount)
        {
            // Filled only when the repository call throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                var result = repository.glAccountNotExistOnBrilabex(glAccount);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "gl Account Not Exist On Brilabex" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "company Id is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }


        /// <summary>
        /// Exposes the same user lookup the posting action applies to both postedBy and approvedBy.
        /// </summary>
        [Route("isUserValid/{username}")]
        [HttpGet]
        public HttpResponseMessage GetisUserValid(string username)
        {
            // Set only by the catch below.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                // The username route value is passed as is, with no trimming or case change here.
                var result = repository.isUserValid(username);
                if (result == false) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid User " });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "User is Valid" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }


        /// <summary>
        /// Being a POST, the credentials travel in the body rather than in the URL. ResponseType
        /// names MembershipViewModel for API description only; the body is an anonymous object
        /// holding Error and result.
        /// </summary>
        [ResponseType(typeof(MembershipViewModel))]
        [HttpPost]
        [Route("GetUser")]
        public HttpResponseMessage postUser([FromBody]LoginModel model)
        {
            // strError is filled only if GetUser throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });


            // The null test on model comes first so that the userName check cannot throw. The user
            // name is checked before the password, so a body missing both reports only the user
            // name.
            if (model == null || string.IsNullOrWhiteSpace(model.userName))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer User Name must be supplied" });


            // The password is only tested for being non-blank before the whole model is passed on.
            if (string.IsNullOrWhiteSpace(model.password))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Customer Password must be supplied" });

            try
            {
                // GetUser receives the entire LoginModel. Any null result, whatever its cause in
                // the repository, gets the same 404 "Invalid User Credentials" answer.
                var result = repository.GetUser(model);
                if (result == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid User Credentials " });

                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, result = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// The overload chosen by the GetLoanLease/{id} template. The int id goes to GetLoanLease,
        /// and a null result returns 404.
        /// </summary>
        [Route("GetLoanLease/{id}")]
        [HttpGet]
        public HttpResponseMessage GetLoanLease(int id)
        {
            // Set only in the catch below.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                var result = repository.GetLoanLease(id);
                if (result == null) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Invalid LoanLease Id " });

                // A found loan or lease goes out under the key "result" with Error false.
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, result = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// The parameterless overload, chosen by the bare GetLoanLease template. It returns every
        /// lease in one response.
        /// </summary>
        [Route("GetLoanLease")]
        [HttpGet]
        public HttpResponseMessage GetLoanLease()
        {
            // Filled only if GetLoanLeases throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });

            try
            {
                var result = repository.GetLoanLeases();
                // As with customers, an empty set gives 404. Count() is evaluated twice, and a
                // null result makes it throw into the catch.
                if (result.Count() == 0) return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "No record found" });
                // The lease list goes out under the key "customers", the same key the customer
                // list uses.
                return Request.CreateResponse(HttpStatusCode.Found, new { Result_Count = result.Count(), customers = result });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }

        /// <summary>
        /// Unlike the other POST actions, a false repository result gives 404 ("Approval failed")
        /// rather than 500, and success gives 302 rather than 201.
        /// </summary>
        [ResponseType(typeof(MembershipViewModel))]
        [HttpPost]
        [Route("ApproveOrDisapproveLoan")]
        public HttpResponseMessage PostApproveOrDisapproveLoan([FromBody]LoanApprovalModel loan)
        {
            // strError is set only when ApproveOrDisapproveLoan throws.
            string strError = string.Empty;
            //Checking if Authorization header is on the request otherwise request is not authorized.
            var appKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;
            var blnHasKey = Request.Headers.TryGetValues(appKey, out headerValues);

            if (!blnHasKey)

                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + appKey });


            var appValue = headerValues.FirstOrDefault();

            if (appValue != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });




            // The blank test runs on the text of loanId, so it rejects the id only when that text
            // is blank. The null test on loan must come first so that the member access cannot
            // throw.
            if (loan == null || string.IsNullOrWhiteSpace(loan.loanId.ToString()))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Loan Id must be supplied" });


            // approvalComment is required even when approving.
            if (string.IsNullOrWhiteSpace(loan.approvalComment))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Comment must be supplied" });

            // Like loanId, approvalType is checked through its ToString text, so the test fails
            // only when that text is blank.
            if (string.IsNullOrWhiteSpace(loan.approvalType.ToString()))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Approval must be supplied" });

            // The approver's name is only tested for presence. Unlike postings, it is not checked
            // with isUserValid here.
            if (string.IsNullOrWhiteSpace(loan.approvedBy))
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "ApprovalBy must be supplied" });

            try
            {
                // The whole model, including approvalType, goes to the repository, which decides
                // between approval and disapproval.
                var result = repository.ApproveOrDisapproveLoan(loan);
                if (!result)
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Approval failed" });
                return Request.CreateResponse(HttpStatusCode.Found, new { Error = false, Message = "Successfull" });
            }
            catch (Exception ex)
            {
                strError = APIUtil.FormatException(ex);
                // Only exceptions reach this 500. A plain false result has already been answered
                // with 404 above.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = strError == string.Empty ? "An unknown error occured" : strError });

            }
        }
    }
}
