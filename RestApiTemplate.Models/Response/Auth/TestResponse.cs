/*
 * Field-less response model; no body data is read for the test calls.
 */
namespace RestApiTemplate.Models.Response.Auth
{
    public class TestResponse : ApiResponseBase
    {
    }
}
