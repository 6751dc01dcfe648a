namespace RestApiTemplate.Models.Response.Auth
{
    /// <summary>
    /// Carries no data; an empty body reports that the new password is set.
    /// </summary>
    public class ForgottenPasswordCompleteResponse : ApiResponseBase
    {
    }
}
