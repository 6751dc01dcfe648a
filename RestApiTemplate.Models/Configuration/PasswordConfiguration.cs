/*
 * Switches for the password character rules that RequirePassword checks; each rule defaults to on.
 */
namespace RestApiTemplate.Models.Configuration
{
    public class PasswordConfiguration
    {
        public bool RequireNonAlphanumeric { get; set; } = true;
        public bool RequireDigit { get; set; } = true;
        public bool RequireUpperCaseChar { get; set; } = true;
    }
}
