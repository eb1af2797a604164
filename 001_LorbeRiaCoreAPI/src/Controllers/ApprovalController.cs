/*
 * Exposes version-1 endpoints for signing a user in and for listing, fetching and acting on loans
 * awaiting approval, and each action delegates data access to the repository passed to the
 * constructor. Every action answers with status 201 and reports the outcome through the body's
 * Error flag, with a Message or a Payload beside it.
 */
using LorbeRia.Repository;
using LorbeRia.Repository.Interfaces;
using LorbeRia.Repository.ViewModels;
using LorbeRia.Repository.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;

namespace LorbeRia.CoreAPI.Controllers
{
    [RoutePrefix("api/v1")]
    public class ApprovalController : ApiController
    {
        /// <summary>
        /// Set once in the constructor and used by every action; all user and loan data comes
        /// through it.
        /// </summary>
        private IBrilabexAPIRepository repository;

        public ApprovalController(IBrilabexAPIRepository _repository)
        {
            repository = _repository;
        }

        [HttpPost]
        [Route("auth/login")]
        public HttpResponseMessage Login([FromBody]LoginModel model)
        {
            // A missing or unreadable body binds to null, and that case is answered before any
            // configuration or header is read.
            if (model == null)
            {
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = "Username and password are required" });
            }

            string ApiTokenValue = System.Configuration.ConfigurationManager.AppSettings["ApiTokenValue"].ToString().ToLower();
            string ApiTokenHeaderKey = System.Configuration.ConfigurationManager.AppSettings["ApiTokenHeaderKey"].ToString();

            IEnumerable<string> headerValues;

            // The request must carry the header named by the ApiTokenHeaderKey app setting; when
            // the header is absent, the request ends here.
            bool doHeaderExist = Request.Headers.TryGetValues(ApiTokenHeaderKey, out headerValues);
            if (doHeaderExist == false)
            {
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = "Invalid request, your request must include " + ApiTokenHeaderKey });
            }

            string password = model.password;

            bool isCredentialsValid = false;
            object returnData = null;

            // Looks the user up from the login model; when no user comes back, the code skips to
            // the generic error at the end of the method.
            MembershipViewModel mem = repository.GetUser(model);
            if (mem != null)
            {
                string passwordSalt = mem.passwordSalt;
                // The submitted password is hashed with the stored salt and SHA1 through
                // APIUtil.EncryptPassword. The login succeeds only if the result equals the stored
                // hash under C#'s ordinal, case-sensitive string equality.
                string computedHash = APIUtil.EncryptPassword(password, 1, passwordSalt, HashAlgorithm.Create("SHA1"));
                if (computedHash == mem.password)
                {
                    isCredentialsValid = true;
                    // On success, the payload carries the user name and user id under the key
                    // "event"; the @ prefix lets the reserved word serve as a property name.
                    returnData = new { isCredentialsValid = isCredentialsValid, @event = new { username = mem.userName, userGuid = mem.userId } };
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Payload = returnData });
                }
                else
                {
                    returnData = new { isCredentialsValid = isCredentialsValid, @event = string.Empty };
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = "Wrong username or password", Payload = returnData });
                }
            }

            return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = "An unknown error occured" });
        }

        [HttpGet]
        [Route("loans/approvals")]
        public HttpResponseMessage GetLoansAwaitingApprovals()
        {
            // At most the first 20 items the repository returns are sent, and Count() enumerates
            // them to choose between the list and the empty-case notice.
            var items = repository.GetLoanLeases().Take(20);
            if (items.Count() > 0)
            {
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Payload = items });
            }
            else
            {
                // An empty result still reports Error false at the top level, with the "no loans"
                // notice nested inside Payload.
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Payload = new { Error = true, Message = "No loans are available for approval" } });
            }
        }

        [HttpGet]
        [Route("loan/{id}")]
        public HttpResponseMessage GetLoan(int id)
        {
            var item = repository.GetLoanLease(id);
            if (item != null)
            {
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Payload = item });
            }
            else
            {
                // A missing loan gets the same nested notice as the empty list above.
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Payload = new { Error = true, Message = "No loans are available for approval" } });
            }
        }

        [HttpPost]
        [Route("loan/action")]
        public HttpResponseMessage approveLoan([FromBody] LoanApprovalModel model)
        {
            try
            {
                // The repository's boolean decides the response, and any exception it throws is
                // caught below, with its message returned in the body.
                if (repository.ApproveOrDisapproveLoan(model) == true)
                {
                    return Request.CreateResponse(HttpStatusCode.Created, new { Error = false, Message = "Loan has been approved" });
                }

                return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = "There was an error approving the selected loan" });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.Created, new { Error = true, Message = ex.Message });
            }
        }
    }
}
