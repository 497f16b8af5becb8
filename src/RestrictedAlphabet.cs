/*
 * Character sets of the two built-in restricted alphabets, each paired with the table index it
 * occupies.
 */
using Sysalin.FastInfoset.alphabet;

namespace Sysalin.FastInfoset
{
    internal class RestrictedAlphabet
    {
        public const string NUMERIC_CHARACTERS = "0123456789-+.E ";
        public const int NUMERIC_CHARACTERS_INDEX = 0;

        public const string DATE_TIME_CHARACTERS = "0123456789-:TZ ";
        public const int DATE_TIME_CHARACTERS_INDEX = 1;
    }
}
