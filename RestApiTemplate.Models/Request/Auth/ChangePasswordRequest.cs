/*
 * Request model for changing a password. The parameterless constructor fixes the route
 * auth/change-password and the POST method. The two-argument constructor chains to it and then
 * sets both passwords.
 */
using RestApiTemplate.Models.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    /// <summary>
    /// Replaces the signed-in user's password; the old one has to be given.
    /// </summary>
    public class ChangePasswordRequest : ApiRequestBase
    {
        public ChangePasswordRequest()
        {
            Url = "auth/change-password";
            Method = "POST";
        }

        public ChangePasswordRequest(string oldPassword, string newPassword) : this()
        {
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }

        [Required]
        public string OldPassword { get; set; }

        /// <summary>
        /// The data annotations are what request validation checks. NewPassword must be 6 to 100
        /// characters long and pass RequirePassword. OldPassword only has to be present.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 6)]
        [RequirePassword]
        public string NewPassword { get; set; }
    }
}
