using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    /// <summary>
    /// Asks for a key to be mailed to the address, so the password can be reset.
    /// </summary>
    public class ForgottenPasswordRequest : ApiRequestBase
    {
        public ForgottenPasswordRequest()
        {
            Url = "auth/forgotten-password";
            Method = "POST";
        }

        public ForgottenPasswordRequest(string email) : this()
        {
            Email = email;
        }

        [Required]
        [EmailAddress]
        [StringLength(100, MinimumLength = 5)]
        public string Email { get; set; }
    }
}
