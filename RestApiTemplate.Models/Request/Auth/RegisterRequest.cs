/*
 * Registration request model posted to auth/register, whose four fields are checked by data
 * annotations with per-field length bounds.
 */
using RestApiTemplate.Models.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    public class RegisterRequest : ApiRequestBase
    {
        public RegisterRequest()
        {
            Url = "auth/register";
            Method = "POST";
        }

        /// <summary>
        /// Parameter order (email, fullname, username, password) differs from the property
        /// declaration order. Chaining to this() sets Url and Method.
        /// </summary>
        public RegisterRequest(string email, string fullname, string username, string password) : this()
        {
            Email = email;
            FullName = fullname;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// StringLength bounds are inclusive: a 3-character name passes, while 2 or 41 characters
        /// fail.
        /// </summary>
        [Required]
        [StringLength(40, MinimumLength = 3)]
        public string FullName { get; set; }

        [Required]
        [EmailAddress]
        [StringLength(100, MinimumLength = 5)]
        public string Email { get; set; }

        [Required]
        [StringLength(50, MinimumLength = 5)]
        public string Username { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 6)]
        [RequirePassword]
        public string Password { get; set; }
    }
}
