/*
 * Request model that POSTs an email verification key to auth/email-verification. [Required]
 * rejects null before EmailVerifKey checks the length and digits.
 */
using RestApiTemplate.Models.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.Request.Auth
{
    public class EmailVerificationRequest : ApiRequestBase
    {
        public EmailVerificationRequest()
        {
            Url = "auth/email-verification";
            Method = "POST";
        }

        /// <summary>
        /// Chains to this() so Url and Method are set as well as the key.
        /// </summary>
        public EmailVerificationRequest(string key) : this()
        {
            EmailVerifKey = key;
        }

        /// <summary>
        /// Get or set email verification key.
        /// </summary>
        [Required]
        [EmailVerifKey]
        public string EmailVerifKey { get; set; }

    }
}
