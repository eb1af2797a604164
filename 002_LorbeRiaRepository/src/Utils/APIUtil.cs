/*
 * Stateless static helpers. One hashes a password over its salt and password bytes, and one
 * flattens an exception chain into a single message. The rest check or convert decimals, email
 * addresses, dates and string tails. Parsing follows the server's current culture where a culture
 * applies.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;

namespace LorbeRia.Repository.Utils
{
    public static class APIUtil
    {
        /// <summary>
        /// Hashes a password as the membership provider stores it: the hashed format (1) is the Base64 hash of
        /// the decoded salt bytes followed by the password's UTF-16 bytes.
        /// </summary>
        public static string EncryptPassword(string password, int format, string salt, HashAlgorithm hashAlgorithm)
        {
            byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
            // The salt must be valid Base64, or FormatException is thrown before any hashing. A
            // 16-byte salt with the password "ab" (4 UTF-16 bytes) gives a 20-byte buffer, with
            // the password starting at offset 16.
            byte[] saltBytes = Convert.FromBase64String(salt);
            byte[] buffer = new byte[saltBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(saltBytes, 0, buffer, 0, saltBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, buffer, saltBytes.Length, passwordBytes.Length);
            return Convert.ToBase64String(hashAlgorithm.ComputeHash(buffer));
        }

        public static string FormatException(Exception ex)
        {
            StringBuilder message = new StringBuilder(ex.Message);
            // Walks the inner exceptions from outermost to innermost, so an outer "A" wrapping an
            // inner "B" gives "A B"; ex itself must not be null.
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                message.Append(" ").Append(inner.Message);
            }

            return message.ToString();
        }

        public static bool isDecimal(string value)
        {
            decimal result;
            return decimal.TryParse(value, out result);
        }

        public static bool IsValidEmail(string email)
        {
            try
            {
                // Comparing the parsed Address with the input rejects forms that add a display
                // name before an address in angle brackets, because Address holds only the bare
                // part.
                return new MailAddress(email).Address == email;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static DateTime ConvertDateTimeToCurrentCulture(string date)
        {
            // Day and month order follows the server culture, and text that cannot be parsed
            // throws FormatException.
            return DateTime.Parse(date, CultureInfo.CurrentCulture);
        }

        public static string Right(string value, int length)
        {
            // Right("12345", 3) gives "345". A string no longer than length comes back whole, and
            // a negative length makes Substring throw.
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }
    }
}
