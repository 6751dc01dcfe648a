namespace RestApiTemplate.Models.Response.Auth
{
    /// <summary>
    /// Carries no data; an empty body reports that the reset key is mailed.
    /// </summary>
    public class ForgottenPasswordResponse : ApiResponseBase
    {
    }
}
