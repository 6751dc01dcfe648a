/*
 * Validation attribute that enforces character-class rules on passwords, driven by one static
 * PasswordConfiguration shared by every use. SetPasswordConfig replaces that shared object. If it
 * was never called, the first validation creates a default with all rules on. Rules run in the
 * order uppercase, non-alphanumeric, digit, and only the first failure is reported. Length is not
 * checked here.
 */
using RestApiTemplate.Models.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RestApiTemplate.Models.DataAnnotations
{
    public class RequirePassword : ValidationAttribute
    {
        static PasswordConfiguration passwordConfig;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (passwordConfig == null)
            {
                passwordConfig = new PasswordConfiguration();
            }

            if (value is string password)
            {
                if (passwordConfig.RequireUpperCaseChar && !password.Any(char.IsUpper))
                {
                    return new ValidationResult("Passwords must have at least one uppercase ('A'-'Z').");
                }

                // All(char.IsLetterOrDigit) is true when no character is a symbol, so "Abc123"
                // fails here while "Abc12!" passes.
                if (passwordConfig.RequireNonAlphanumeric && password.All(char.IsLetterOrDigit))
                {
                    return new ValidationResult("Passwords must have at least one non alphanumeric character.");
                }

                if (passwordConfig.RequireDigit && !password.Any(char.IsDigit))
                {
                    return new ValidationResult("Passwords must have at least one digit ('0'-'9').");
                }
            }
            else
            {
                // Null and non-string values end here, so a null password is rejected even without
                // [Required].
                return new ValidationResult("Passwords must be strings.");
            }

            return ValidationResult.Success;
        }

        public static void SetPasswordConfig(PasswordConfiguration passwordConfiguration)
        {
            passwordConfig = passwordConfiguration;
        }
    }
}
