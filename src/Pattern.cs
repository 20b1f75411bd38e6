using System.Text.RegularExpressions;

namespace jp.lanleto.filedivider {

    /// <summary>
    /// The regex helper left from the code's Java form. compile builds a .NET Regex, and
    /// CASE_INSENSITIVE makes it ignore case.
    /// </summary>
    public class Pattern {
        public const int CASE_INSENSITIVE = 2;
        public const int UNICODE_CASE = 64;

        public static Regex compile(string regex, int flags) {
            if ((flags & CASE_INSENSITIVE) != 0) {
                return new Regex(regex, RegexOptions.IgnoreCase);
            }
            return new Regex(regex);
        }
    }
}
