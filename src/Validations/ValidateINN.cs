/*
 * Accepts a value as a taxpayer number only if its text is all digits, has 10 or 12 characters,
 * and ends in a digit equal to a weighted checksum of the digits before it; a 12-digit value's
 * 11th digit must also equal the checksum of the ten before it. A null value becomes an empty
 * string, which passes the digit test but fails every length check.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace BRINOVIO.Common.Validations
{
    /// <summary>
    /// Валидатор ИНН (юридических и физических лиц).
    /// </summary>
    public sealed class ValidateINN : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var str = value?.ToString() ?? "";
            return CheckINN(str)
                ? ValidationResult.Success
                : new ValidationResult("Некорректный ИНН");
        }

        private static int KontrSumINN(int n, string inn)
        {
            var sum = 0;
            var ratio = new int[] { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
            // Digit i, counted from 1, is multiplied by ratio[11 - n + i], so n = 10 uses indices
            // 2 to 10 and n = 12 uses indices 0 to 10; the sum is reduced mod 11 and then mod 10,
            // giving a digit from 0 to 9.
            for (var i = 1; i < n; i++)
            {
                sum += Convert.ToInt32(inn.Substring(i - 1, 1)) * ratio[11 - n + i];
            }
            return sum % 11 % 10;
        }

        private static bool CheckINN(string inn)
        {
            var len = inn.Length;
            if (!inn.All(ch => ch >= '0' && ch <= '9'))
            {
                return false;
            }
            if (len == 10)
            {
                return Convert.ToInt32(inn.Substring(9, 1)) == KontrSumINN(10, inn);
            }
            else if (len == 12 && Convert.ToInt32(inn.Substring(10, 1)) != KontrSumINN(11, inn))
            {
                return false;
            }
            return len == 12
                ? Convert.ToInt32(inn.Substring(11, 1)) == KontrSumINN(12, inn)
                : false;
        }
    }
}
