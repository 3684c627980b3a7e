/*
 * Validates user input with regular expressions. A user name must be 5 to 48 characters, with
 * letters, digits or underscore at both ends and spaces or hyphens allowed in between. Passwords
 * must be 5 to 30 allowed characters.
 */
using System.Text.RegularExpressions;

namespace Bueffeln
{
    public static class RegexHelper
    {
        public static bool IsBenutzernameValid(string value)
        {
            return Regex.IsMatch(value, @"^[\wäöüÄÖÜß][\wäöüÄÖÜß -]{3,46}[\wäöüÄÖÜß]$");
        }

        public static bool IsEMailValid(string value)
        {
            return Regex.IsMatch(value, @"^[a-zA-Z_0-9]+([-+.'][-a-zA-Z_0-9]+)*@[a-zA-Z_0-9]+([-.][a-zA-Z_0-9]+)*\.[a-zA-Z_0-9]+([-.][a-zA-Z_0-9]+)*$");
        }

        public static bool IsPasswortValid(string value)
        {
            return Regex.IsMatch(value, @"^[\wäöüÄÖÜß@#§%^+\-=^?*!.]{5,30}$");
        }
    }
}
