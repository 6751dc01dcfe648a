/*
 * Base for request models: a relative route and an HTTP method, which only subclasses can set.
 */
namespace RestApiTemplate.Models
{
    public class ApiRequestBase
    {
        public string Url { get; protected set; }
        public string Method { get; protected set; }
    }
}
