/*
 * Property-less request that targets the verification route with PATCH instead of POST.
 */
namespace RestApiTemplate.Models.Request.Auth
{
    public class EmailVerificationResendRequest : ApiRequestBase
    {
        public EmailVerificationResendRequest()
        {
            Url = "auth/email-verification";
            Method = "PATCH";
        }
    }
}
