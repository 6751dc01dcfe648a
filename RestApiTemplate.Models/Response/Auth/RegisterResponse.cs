/*
 * Registration response model holding one token, read from the JSON key token. The empty
 * constructor serves deserialization.
 */
using Newtonsoft.Json;

namespace RestApiTemplate.Models.Response.Auth
{
    public class RegisterResponse : ApiResponseBase
    {
        public RegisterResponse()
        {
        }

        public RegisterResponse(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
