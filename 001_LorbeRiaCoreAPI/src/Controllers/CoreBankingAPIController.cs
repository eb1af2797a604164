/*
 * Receives ledger postings for the version-2 API. A single transaction is validated field by field
 * and then against repository lookups, and three bulk routes hand a list of transactions to the
 * repository. Every action first requires the header named by the ApiTokenHeaderKey app setting
 * and compares its first value with the ApiTokenValue setting. The single and bulk/save routes
 * answer with JSON bodies and HTTP status codes, bulk/add answers with status codes and text in
 * ReasonPhrase, and bulk/insert mostly returns plain objects. Exceptions are turned into message
 * text by APIUtil.FormatException.
 */
using LorbeRia.Repository;
using LorbeRia.Repository.Interfaces;
using LorbeRia.Repository.ViewModels;
using LorbeRia.Repository.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace LorbeRia.CoreAPI.Controllers
{
    [RoutePrefix("api/v2")]
    public class CoreBankingAPIController : ApiController
    {
        /// <summary>
        /// Set once by the constructor; every lookup and posting in this controller goes through
        /// it.
        /// </summary>
        private IBrilabexAPIRepository repository;

        public CoreBankingAPIController(IBrilabexAPIRepository _repository)
        {
            repository = _repository;
        }

        [Route("transaction/add")]
        [HttpPost]
        public HttpResponseMessage postTransactions([FromBody] TransactionsModel trans)
        {
            var errorMessage = string.Empty;
            // The header name comes from configuration, so clients and the server must agree on
            // the ApiTokenHeaderKey setting.
            string ApiTokenHeaderKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();
            IEnumerable<string> headerValues;

            var doHeaderExist = Request.Headers.TryGetValues(ApiTokenHeaderKey, out headerValues);

            if (doHeaderExist == false)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + ApiTokenHeaderKey });
            }


            // Here the token must match the configured value exactly, including case, whereas the
            // bulk routes below lowercase both sides before comparing.
            if (headerValues.FirstOrDefault() != System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString())
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });
            }

            // The field checks run in this order and the first failure returns; a null body is
            // caught by the same test as a missing postLegType.
            if (trans == null || trans.postLegType == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Post leg type is a required field" });

            if (trans.narration == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Narration can not be empty" });

            // Only the value zero is tested at this point.
            if (trans.amount == 0)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Transaction amount must be greater than zero" });


            if (APIUtil.isDecimal(trans.amount.ToString()) == false)
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Transaction amount must be a decimal value" });


            if (trans.misCode == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "misCode parameter is required" });

            if (string.IsNullOrWhiteSpace(trans.misCode))
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "misCode parameter is required" });

            if (string.IsNullOrWhiteSpace(trans.postingType))
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "postingType parameter not found in the request" });

            if (trans.glAccount == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Credit GL Account number is required" });


            // Both users are checked for null first and then for blank text, and each failure
            // gives the same message.
            if (trans.postedBy == null || trans.approvedBy == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Both PostedBy and ApprovedBy fields are required" });

            if (string.IsNullOrWhiteSpace(trans.postedBy) || string.IsNullOrWhiteSpace(trans.approvedBy))
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Both PostedBy and ApprovedBy fields are required" });

            if (trans.sourceBranch == null)
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Source branch is required" });

            if (string.IsNullOrWhiteSpace(trans.sourceBranch))
                return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Source branch is required" });

            // The repository checks run in sequence, and each unknown value returns 404 naming
            // what was missing, so the posting below happens only after all six lookups pass.
            try
            {

                if (!repository.isAccountIdExist(trans.glAccount))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.glAccount + " was not found in Brilabex Application" });
                }

                if (!repository.isUserValid(trans.postedBy))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.postedBy + " was not found in Brilabex Application" });
                }

                if (!repository.isUserValid(trans.approvedBy))
                {
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = trans.approvedBy + " was not found in Brilabex Application" });
                }

                if (!repository.isBranchValid(trans.sourceBranch))
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "The supplied source branch was not found in Brilabex" });

                if (!repository.isMisCodeValid(trans.misCode))
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "MisCode not found in Brilabex" });

                if (!repository.isCompanyValid(trans.companyCode))
                    return Request.CreateResponse(HttpStatusCode.NotFound, new { Error = true, Message = "Company code not found in Brilabex" });

                // If postTransaction returns false, nothing inside the try returns and
                // errorMessage stays empty, so control reaches the final 500 with "An unknown
                // error occured".
                bool result = repository.postTransaction(trans);
                if (result == true)
                {
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Operation was successful" });
                }
            }
            catch (Exception ex)
            {
                // FormatException builds the message text from the caught exception, and that text
                // is sent back in the 500 body.
                errorMessage = APIUtil.FormatException(ex);
            }

            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = errorMessage == string.Empty ? "An unknown error occured" : errorMessage });

        }

        [Route("transaction/bulk/save")]
        [HttpPost]
        public HttpResponseMessage postBulkTransactions([FromBody] IEnumerable<TransactionsModel> trans)
        {
            var errorMessage = string.Empty;

            // Both the configured token and the first header value are lowercased, so the
            // comparison ignores case; for example, a header of "ABC" matches a setting of "abc".
            string ApiTokenValue = System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString().ToLower();
            string ApiTokenHeaderKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();

            IEnumerable<string> headerValues;

            var doHeaderExist = Request.Headers.TryGetValues(ApiTokenHeaderKey, out headerValues);

            if (doHeaderExist == false)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request, your request must include " + ApiTokenHeaderKey });
            }

            var tokenValue = headerValues.First().ToLower();

            if (string.Equals(ApiTokenValue, tokenValue) == false)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Error = true, Message = "Invalid request token value detected in request" });
            }

            try
            {
                // The list goes to the repository without per-item checks. Only the exact string
                // "success" counts as done, and any other return value falls through to the
                // generic 500.
                if (repository.postBulkTransaction(trans) == "success")
                {
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Operation was successful" });
                }
            }
            catch (Exception ex)
            {
                errorMessage = APIUtil.FormatException(ex);
            }

            return Request.CreateResponse(HttpStatusCode.InternalServerError, new { Error = true, Message = errorMessage == string.Empty ? "An unknown error occured" : errorMessage });
        }

        [Route("transaction/bulk/add")]
        [HttpPost]
        public HttpResponseMessage postTransactions([FromBody] IEnumerable<TransactionsModel> trans)
        {
            var errorMessage = string.Empty;

            string ApiTokenValue = System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString().ToLower();
            string ApiTokenHeaderKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();

            //Check the request header
            IEnumerable<string> headerValues;

            var doHeaderExist = Request.Headers.TryGetValues(ApiTokenHeaderKey, out headerValues);
            if (doHeaderExist == false)
            {
                // This route reports its outcome only through the status code and ReasonPhrase,
                // and none of its responses carries a body.
                return new HttpResponseMessage() { StatusCode = HttpStatusCode.BadRequest, ReasonPhrase = "Invalid request, your request must include " + ApiTokenHeaderKey };
            }

            var tokenValue = headerValues.First().ToLower();
            if (string.Equals(ApiTokenValue, tokenValue) == false)
            {
                return new HttpResponseMessage() { StatusCode = HttpStatusCode.BadRequest, ReasonPhrase = "Invalid request token value detected in request" };
            }

            //Check the request body content
            try
            {
                // A null body makes Any throw ArgumentNullException, which the general catch turns
                // into a 500; an empty list gets 204 and nothing is posted.
                if (!trans.Any())
                {
                    return new HttpResponseMessage() { StatusCode = HttpStatusCode.NoContent, ReasonPhrase = "No transaction sent" };
                }

                // Every item needs a GL account, and a single null or empty value rejects the
                // whole batch with 406 before the repository is called.
                var isGlAccountMissing = trans.Any(x => x.glAccount == string.Empty || x.glAccount == null);
                if (isGlAccountMissing == true)
                {
                    return new HttpResponseMessage() { StatusCode = HttpStatusCode.NotAcceptable, ReasonPhrase = "Error: Some of the GL Account are missing. Operation terminated" };
                }

                // The amounts must total exactly zero: 100 and -100 sum to 0 and pass, while 100
                // and -90 sum to 10 and are rejected with 406.
                var balance = trans.Sum(x => x.amount);
                if ((balance > decimal.Zero) || (balance < decimal.Zero))
                {
                    return new HttpResponseMessage() { StatusCode = HttpStatusCode.NotAcceptable, ReasonPhrase = "Transaction not balance" };
                }

                // postRawBulkTransaction signals success with the exact string "Success", and any
                // other string it returns is passed back as the 400 reason phrase.
                string response = repository.postRawBulkTransaction(trans);
                if (response == "Success")
                {
                    return new HttpResponseMessage() { StatusCode = HttpStatusCode.Created, ReasonPhrase = "Operation was successful" };
                }

                return new HttpResponseMessage() { StatusCode = HttpStatusCode.BadRequest, ReasonPhrase = response };
            }
            catch (DbEntityValidationException e)
            {
                // Entity Framework validation failures are flattened: each error message from
                // every failing entity is joined with "; " and appended after the exception's own
                // message. C# requires this more specific catch to come before the general one.
                var messageList = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                string exactMessage = string.Join("; ", messageList);
                string message = e.Message + "Exact Message " + exactMessage;

                return new HttpResponseMessage() { StatusCode = HttpStatusCode.InternalServerError, ReasonPhrase = message };
            }
            catch (Exception ex)
            {
                errorMessage = APIUtil.FormatException(ex);
            }

            // Reached only from the general catch, so errorMessage holds the formatted exception
            // text unless FormatException produced an empty string.
            return new HttpResponseMessage() { StatusCode = HttpStatusCode.InternalServerError, ReasonPhrase = errorMessage == string.Empty ? "An unknown error occured" : errorMessage };
        }

        /// <summary>
        /// Follows the same flow as bulk/add but without the GL account check. Results are plain
        /// objects that Web API serializes as the body with its default success status; only the
        /// empty-list case returns an HttpResponseMessage, with status 204.
        /// </summary>
        [Route("transaction/bulk/insert")]
        [HttpPost]
        public Object postAllTransactions([FromBody] IEnumerable<TransactionsModel> trans)
        {
            var errorMessage = string.Empty;

            string ApiTokenValue = System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString().ToLower();
            string ApiTokenHeaderKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();

            IEnumerable<string> headerValues;

            var doHeaderExist = Request.Headers.TryGetValues(ApiTokenHeaderKey, out headerValues);

            if (doHeaderExist == false)
            {
                return new { Error = true, Message = "Invalid request, your request must include " + ApiTokenHeaderKey };
            }

            var tokenValue = headerValues.First().ToLower();

            if (string.Equals(ApiTokenValue, tokenValue) == false)
            {
                return new { Error = true, Message = "Invalid request token value detected in request" };
            }

            try
            {
                if (!trans.Any())
                {
                    return Request.CreateResponse(HttpStatusCode.NoContent, new { Error = true, Message = "No transaction sent" });
                }

                // The same zero-sum rule as bulk/add applies: any nonzero total stops the batch
                // before the repository is reached.
                var balance = trans.Sum(x => x.amount);
                if ((balance > decimal.Zero) || (balance < decimal.Zero))
                {
                    return new { Error = true, Message = "Transaction not balance" };
                }

                string status = repository.postRawBulkTransaction(trans);
                if (status == "Success")
                {
                    return new { Error = false, Message = "Operation was successful" };
                }

                return new { Error = true, Message = status };
            }
            catch (DbEntityValidationException e)
            {
                // Validation errors are flattened and joined as in bulk/add, but they are returned
                // in the object's Message.
                var messageList = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                string exactMessage = string.Join("; ", messageList);
                string message = e.Message + "Exact Message " + exactMessage;

                return new { Error = true, Message = message };
            }
            catch (Exception ex)
            {
                errorMessage = APIUtil.FormatException(ex);
            }

            // Reached only after the general catch, and it carries the formatted exception text.
            return new { Error = true, Message = errorMessage == string.Empty ? "An unknown error occured" : errorMessage };
        }
    }
}
