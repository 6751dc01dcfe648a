/*
 * Login request model posted to auth/login, carrying an email and password checked by data
 * annotations.
 */
using RestApiTemplate.Models.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    public class LoginRequest : ApiRequestBase
    {
        public LoginRequest()
        {
            Url = "auth/login";
            Method = "POST";
        }

        public LoginRequest(string email, string password) : this()
        {
            Email = email;
            Password = password;
        }

        [Required]
        [EmailAddress]
        [StringLength(100, MinimumLength = 5)]
        public string Email { get; set; }

        /// <summary>
        /// Same length and RequirePassword rules as RegisterRequest, so changing the shared
        /// password configuration also changes login validation.
        /// </summary>
        [Required]
        [StringLength(100, MinimumLength = 6)]
        [RequirePassword]
        public string Password { get; set; }
    }
}
