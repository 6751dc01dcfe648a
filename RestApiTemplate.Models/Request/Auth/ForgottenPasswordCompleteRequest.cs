/*
 * Request model that completes a password reset. The parameterless constructor fixes the route
 * auth/forgotten-password/complete and POST. The three-argument constructor chains to it and fills
 * the address, the mailed key and the new password.
 */
using RestApiTemplate.Models.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    /// <summary>
    /// Sets a new password with the key mailed for the address.
    /// </summary>
    public class ForgottenPasswordCompleteRequest : ApiRequestBase
    {
        public ForgottenPasswordCompleteRequest()
        {
            Url = "auth/forgotten-password/complete";
            Method = "POST";
        }

        /// <summary>
        /// The key argument goes into EmailVerifKey, which is the name the field is sent under.
        /// </summary>
        public ForgottenPasswordCompleteRequest(string email, string key, string newPassword) : this()
        {
            Email = email;
            EmailVerifKey = key;
            NewPassword = newPassword;
        }

        /// <summary>
        /// The address must be a valid e-mail of 5 to 100 characters. NewPassword follows the same
        /// rules as in ChangePasswordRequest.
        /// </summary>
        [Required]
        [EmailAddress]
        [StringLength(100, MinimumLength = 5)]
        public string Email { get; set; }

        [Required]
        [EmailVerifKey]
        public string EmailVerifKey { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 6)]
        [RequirePassword]
        public string NewPassword { get; set; }
    }
}
