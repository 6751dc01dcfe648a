/*
 * Empty common base type from which the response models derive.
 */
namespace RestApiTemplate.Models
{
    public class ApiResponseBase
    {
    }
}
