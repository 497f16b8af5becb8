/*
 * Holds one shared instance of each built-in value encoding and a table that finds them by index.
 * C# runs the static field initializers before the static constructor body, so every table slot
 * refers to an instance that already exists. The instances are shared process-wide, so any state
 * they held would be shared by all users.
 */
namespace Sysalin.FastInfoset
{
    internal class BuiltInEncodingAlgorithmFactory
    {
        public static readonly HexadecimalEncodingAlgorithm hexadecimalEncodingAlgorithm = new HexadecimalEncodingAlgorithm();

        public static readonly BASE64EncodingAlgorithm base64EncodingAlgorithm = new BASE64EncodingAlgorithm();

        public static readonly BooleanEncodingAlgorithm booleanEncodingAlgorithm = new BooleanEncodingAlgorithm();

        public static readonly ShortEncodingAlgorithm shortEncodingAlgorithm = new ShortEncodingAlgorithm();

        public static readonly IntEncodingAlgorithm intEncodingAlgorithm = new IntEncodingAlgorithm();

        public static readonly LongEncodingAlgorithm longEncodingAlgorithm = new LongEncodingAlgorithm();

        public static readonly FloatEncodingAlgorithm floatEncodingAlgorithm = new FloatEncodingAlgorithm();

        public static readonly DoubleEncodingAlgorithm doubleEncodingAlgorithm = new DoubleEncodingAlgorithm();

        public static readonly UUIDEncodingAlgorithm uuidEncodingAlgorithm = new UUIDEncodingAlgorithm();

        public static readonly BuiltInEncodingAlgorithm[] table;

        static BuiltInEncodingAlgorithmFactory()
        {
            table = new BuiltInEncodingAlgorithm[EncodingConstants.ENCODING_ALGORITHM_BUILTIN_END + 1];
            // Lookup is by position, so each algorithm sits at its index from
            // EncodingAlgorithmIndexes, not in the field order above; boolean comes at 5, after
            // the three integer types.
            table[EncodingAlgorithmIndexes.HEXADECIMAL] =
                    hexadecimalEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.BASE64] =
                    base64EncodingAlgorithm;
            table[EncodingAlgorithmIndexes.SHORT] =
                    shortEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.INT] =
                    intEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.LONG] =
                    longEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.BOOLEAN] =
                    booleanEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.FLOAT] =
                    floatEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.DOUBLE] =
                    doubleEncodingAlgorithm;
            table[EncodingAlgorithmIndexes.UUID] =
                    uuidEncodingAlgorithm;
        }
    }
}
