/*
 * Checks that a pattern is non-empty and that .NET's Regex can parse it, by matching it against an
 * empty string and catching the ArgumentException.
 */
using System;
using System.Text.RegularExpressions;

namespace LORLALIN.Tools
{
    public static class Strings
    {
        public static bool IsValidRegex(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return false;

            try
            {
                Regex.Match(string.Empty, pattern);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
