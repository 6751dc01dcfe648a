/*
 * Tests the RequirePassword and EmailVerifKey validation attributes against their static
 * configuration. Each test changes that shared configuration and restores the default in a finally
 * block, so later tests start from the same rules.
 */
using System.ComponentModel.DataAnnotations;
using RestApiTemplate.Models.Configuration;
using RestApiTemplate.Models.DataAnnotations;
using Xunit;

namespace RestApiTemplate.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Returns null when the value passes, since a passing result is ValidationResult.Success,
        /// which is null. Otherwise it returns the error message.
        /// </summary>
        static string Check(ValidationAttribute attribute, object value) =>
            attribute.GetValidationResult(value, new ValidationContext(new object()))?.ErrorMessage;

        [Fact]
        public void RequirePasswordEnforcesTheRulesThatThePasswordConfigurationTurnsOn()
        {
            try
            {
                // With a null configuration all four checks apply. Each failing sample breaks one
                // rule: "secret1!" lacks an uppercase letter, "Secret1" a symbol and "Secret!" a
                // digit.
                RequirePassword.SetPasswordConfig(null);
                Assert.Equal("Passwords must have at least one uppercase ('A'-'Z').", Check(new RequirePassword(), "secret1!"));
                Assert.Equal("Passwords must have at least one non alphanumeric character.", Check(new RequirePassword(), "Secret1"));
                Assert.Equal("Passwords must have at least one digit ('0'-'9').", Check(new RequirePassword(), "Secret!"));
                Assert.Equal("Passwords must be strings.", Check(new RequirePassword(), 123456));
                Assert.Null(Check(new RequirePassword(), "Secret1!"));

                // With the uppercase and symbol rules off, "secret1" passes, but the digit rule
                // still applies, so "secret" fails.
                RequirePassword.SetPasswordConfig(new PasswordConfiguration { RequireUpperCaseChar = false, RequireNonAlphanumeric = false });
                Assert.Null(Check(new RequirePassword(), "secret1"));
                Assert.Equal("Passwords must have at least one digit ('0'-'9').", Check(new RequirePassword(), "secret"));
            }
            finally
            {
                RequirePassword.SetPasswordConfig(null);
            }
        }

        [Fact]
        public void EmailVerifKeyTakesOnlyDigitsOfTheConfiguredLength()
        {
            try
            {
                Assert.Null(Check(new EmailVerifKey(), "042917"));
                // "04291" has 5 characters against the default of 6. "04a917" has the right length
                // and fails only on the letter.
                Assert.Equal("Email verification key must be 6 characters.", Check(new EmailVerifKey(), "04291"));
                Assert.Equal("Email verification key can only contain digits ('0'-'9').", Check(new EmailVerifKey(), "04a917"));

                EmailVerifKey.SetEmailVerifKeyConfig(4);
                Assert.Null(Check(new EmailVerifKey(), "0429"));
                // After the length is set to 4, a key that passed at length 6 is rejected.
                Assert.Equal("Email verification key must be 4 characters.", Check(new EmailVerifKey(), "042917"));
            }
            finally
            {
                EmailVerifKey.SetEmailVerifKeyConfig(6);
            }
        }
    }
}
