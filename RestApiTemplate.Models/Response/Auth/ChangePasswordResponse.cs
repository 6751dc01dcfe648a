namespace RestApiTemplate.Models.Response.Auth
{
    /// <summary>
    /// Carries no data; an empty body reports that the password is changed.
    /// </summary>
    public class ChangePasswordResponse : ApiResponseBase
    {
    }
}
