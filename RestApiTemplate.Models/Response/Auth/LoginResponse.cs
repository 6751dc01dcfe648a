/*
 * Login response model that maps the snake_case JSON keys token, email_verified and username onto
 * properties through Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace RestApiTemplate.Models.Response.Auth
{
    public class LoginResponse : ApiResponseBase
    {
        public LoginResponse()
        {
        }

        public LoginResponse(string token, bool emailVerified, string username)
        {
            Token = token;
            EmailVerified = emailVerified;
            Username = username;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// If the email_verified key is missing, this stays false.
        /// </summary>
        [JsonProperty("email_verified")]
        public bool EmailVerified { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }
    }
}
