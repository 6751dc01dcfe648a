/*
 * Response model for email verification whose only field, a token, maps to the JSON name new_token
 * through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace RestApiTemplate.Models.Response.Auth
{
    public class EmailVerificationResponse : ApiResponseBase
    {
        public EmailVerificationResponse()
        {
        }

        public EmailVerificationResponse(string token)
        {
            NewToken = token;
        }

        [JsonProperty("new_token")]
        public string NewToken { get; set; }
    }
}
