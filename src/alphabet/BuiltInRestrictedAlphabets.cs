/*
 * Builds once, in a static constructor, a lookup from restricted alphabet index to its characters,
 * using the index constants from RestrictedAlphabet.
 */
namespace Sysalin.FastInfoset.alphabet
{
    internal class BuiltInRestrictedAlphabets
    {
        public static readonly char[][] table;

        static BuiltInRestrictedAlphabets()
        {
            table = new char[EncodingConstants.RESTRICTED_ALPHABET_BUILTIN_END + 1][];
            // Slots come from the index constants, so changing a constant moves its alphabet to
            // another slot.
            table[RestrictedAlphabet.NUMERIC_CHARACTERS_INDEX] = RestrictedAlphabet.NUMERIC_CHARACTERS.ToCharArray();
            table[RestrictedAlphabet.DATE_TIME_CHARACTERS_INDEX] = RestrictedAlphabet.DATE_TIME_CHARACTERS.ToCharArray();
        }
    }
}
