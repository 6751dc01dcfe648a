/*
 * Validation attribute that accepts only strings made of exactly a configured number of ASCII
 * digits. The length is a static field shared by every use of the attribute. It starts at 6 and
 * SetEmailVerifKeyConfig changes it for the whole process, so that setter must run before
 * validation to take effect.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RestApiTemplate.Models.DataAnnotations
{
    public class EmailVerifKey : ValidationAttribute
    {
        static int emailVerifKeyLength = 6;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var key = (string)value;

            if (key.Length != emailVerifKeyLength)
            {
                return new ValidationResult($"Email verification key must be {emailVerifKeyLength} characters.");
            }

            for (int i = 0; i < key.Length; i++)
            {
                // With length 6, "12a456" passes the length check and is rejected here at 'a'.
                if(!"0123456789".Contains(key[i].ToString()))
                {
                    return new ValidationResult($"Email verification key can only contain digits ('0'-'9').");
                }
            }

            return ValidationResult.Success;
        }

        public static void SetEmailVerifKeyConfig(int emailVerificationKeyLength)
        {
            emailVerifKeyLength = emailVerificationKeyLength;
        }
    }
}
