/*
 * Field-less response model paired with the verification-resend request.
 */
namespace RestApiTemplate.Models.Response.Auth
{
    public class EmailVerificationResendResponse : ApiResponseBase
    {
    }
}
