/*
 * Three property-less request models aimed at the test route, told apart only by HTTP method:
 * POST, GET and DELETE.
 */
namespace RestApiTemplate.Models.Request.Auth
{
    public class TestRequest : ApiRequestBase
    {
        public TestRequest()
        {
            Url = "test";
            Method = "POST";
        }
    }

    /// <summary>
    /// Same route as TestRequest; only the method differs.
    /// </summary>
    public class TestRequestAuthorized : ApiRequestBase
    {
        public TestRequestAuthorized()
        {
            Url = "test";
            Method = "GET";
        }
    }

    public class TestRequestAuthorizedAndVerified : ApiRequestBase
    {
        public TestRequestAuthorizedAndVerified()
        {
            Url = "test";
            Method = "DELETE";
        }
    }
}
