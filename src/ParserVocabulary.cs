/*
 * Holds the tables a parser fills while reading, one for each kind of indexed value: names, URIs,
 * strings, character chunks and qualified names. Capacity limits come from three properties read
 * once in the static constructor, before any instance is built, and each table is also reachable
 * by index through tables. An initial or referenced vocabulary can be attached as read-only
 * content of every table, matched table by table on that index.
 */
using System;

namespace Sysalin.FastInfoset
{
    /// <summary> Bean to hold a vocabulary</summary>
    internal class ParserVocabulary : Vocabulary
    {
        /// <summary>
        /// Property names read once by the static constructor; they set the item limits of
        /// identifying and non-identifying tables and the character limit of the character chunk
        /// table.
        /// </summary>
        internal const string IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS_PROPERTY = "Sysalin.FastInfoset.ParserVocabulary.IdentifyingStringTable.maximumItems";
        internal const string NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS_PROPERTY = "Sysalin.FastInfoset.ParserVocabulary.NonIdentifyingStringTable.maximumItems";
        internal const string NON_IDENTIFYING_STRING_TABLE_MAXIMUM_CHARACTERS_PROPERTY = "Sysalin.FastInfoset.ParserVocabulary.NonIdentifyingStringTable.maximumCharacters";

        /// <summary>
        /// Filled before the first instance is built; when a property is missing or not an integer
        /// the limit is int.MaxValue.
        /// </summary>
        internal static int IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS;
        internal static int NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS;
        internal static int NON_IDENTIFYING_STRING_TABLE_MAXIMUM_CHARACTERS;

        internal CharArrayArray restrictedAlphabet;
        internal StringArray encodingAlgorithm;

        // Identifiers - NCNames
        internal StringArray namespaceName;          // Namespace Name
        internal PrefixArray prefix;                 // Prefix
        internal StringArray localName;              // Local Name
        internal StringArray otherNCName;            // Other NCName

        // Identifiers - URIs
        internal StringArray otherURI;               // Other URI

        // Strings
        internal StringArray attributeValue;         // Attribute Value
        internal CharArrayArray otherString;         // Other String
        internal ContiguousCharArrayArray characterContentChunk; // Character Content Chunk

        // Qualified Names
        internal QualifiedNameArray elementName;   // EII Name
        internal QualifiedNameArray attributeName; // AII Name

        /// <summary>
        /// Same table objects as the named fields, placed at the base class's table index constants
        /// so that clearing and read-only attachment can loop over all twelve.
        /// </summary>
        internal ValueArray[] tables = new ValueArray[12];

        internal SerializerVocabulary _readOnlyVocabulary = null;

        /// <summary>
        /// Missing property: int.MaxValue; a number below 10 is raised to 10, e.g. "4" gives 10 and
        /// "500" gives 500; a value that is no int, or too large for one, gives int.MaxValue.
        /// </summary>
        private static int getIntegerValueFromProperty(string property)
        {
            string val = AppContext.GetData(property)?.ToString();
            if (val == null)
            {
                return int.MaxValue;
            }

            try
            {
                return Math.Max(int.Parse(val), 10);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Every table starts with 10 entries and grows up to its limit; the restricted alphabet
        /// and encoding algorithm tables are capped at 256 instead of a property.
        /// </summary>
        public ParserVocabulary()
        {
            restrictedAlphabet = new CharArrayArray(ValueArray.DEFAULT_CAPACITY, 256);
            encodingAlgorithm = new StringArray(ValueArray.DEFAULT_CAPACITY, 256);

            namespaceName = new StringArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            prefix = new PrefixArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            localName = new StringArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            otherNCName = new StringArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            otherURI = new StringArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            attributeValue = new StringArray(ValueArray.DEFAULT_CAPACITY, NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            otherString = new CharArrayArray(ValueArray.DEFAULT_CAPACITY, NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            // Also starts with 512 characters of storage and is bounded by the character limit as
            // well as the item limit.
            characterContentChunk = new ContiguousCharArrayArray(
                ValueArray.DEFAULT_CAPACITY, NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS, ContiguousCharArrayArray.INITIAL_CHARACTER_SIZE, NON_IDENTIFYING_STRING_TABLE_MAXIMUM_CHARACTERS);
            elementName = new QualifiedNameArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);
            attributeName = new QualifiedNameArray(ValueArray.DEFAULT_CAPACITY, IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS);

            tables[RESTRICTED_ALPHABET] = restrictedAlphabet;
            tables[ENCODING_ALGORITHM] = encodingAlgorithm;
            tables[PREFIX] = prefix;
            tables[NAMESPACE_NAME] = namespaceName;
            tables[LOCAL_NAME] = localName;
            tables[OTHER_NCNAME] = otherNCName;
            tables[OTHER_URI] = otherURI;
            tables[ATTRIBUTE_VALUE] = attributeValue;
            tables[OTHER_STRING] = otherString;
            tables[CHARACTER_CONTENT_CHUNK] = characterContentChunk;
            tables[ELEMENT_NAME] = elementName;
            tables[ATTRIBUTE_NAME] = attributeName;
        }

        public ParserVocabulary(SerializerVocabulary vocab)
            : this()
        {
        }

        /// <summary>
        /// Pairs each table with the table at the same index in the other vocabulary, so both
        /// vocabularies must have all twelve slots filled, as the constructor does.
        /// </summary>
        internal virtual void SetReadOnlyVocabulary(ParserVocabulary readOnlyVocabulary, bool clear)
        {
            for (int i = 0; i < tables.Length; i++)
            {
                tables[i].setReadOnlyArray(readOnlyVocabulary.tables[i], clear);
            }
        }

        /// <summary>
        /// Order matters: the external URI is cleared and the initial flag set before the read-only
        /// tables are attached.
        /// </summary>
        public virtual void SetInitialVocabulary(ParserVocabulary initialVocabulary, bool clear)
        {
            SetExternalVocabularyURI(null);
            SetInitialReadOnlyVocabulary(true);
            SetReadOnlyVocabulary(initialVocabulary, clear);
        }

        public virtual void SetReferencedVocabulary(String referencedVocabularyURI, ParserVocabulary referencedVocabulary, bool clear)
        {
            // If the same URI is already attached, nothing changes and the current tables stay as
            // they are; a null URI throws when Equals is called on it.
            if (!referencedVocabularyURI.Equals(GetExternalVocabularyURI()))
            {
                SetInitialReadOnlyVocabulary(false);
                SetExternalVocabularyURI(referencedVocabularyURI);
                SetReadOnlyVocabulary(referencedVocabulary, clear);
            }
        }

        public virtual void Clear()
        {
            // Delegates to each table's own Clear.
            for (int i = 0; i < tables.Length; i++)
            {
                tables[i].Clear();
            }
        }

        /// <summary>
        /// Runs before the first instance is built, so the constructor always reads limits that are
        /// already set.
        /// </summary>
        static ParserVocabulary()
        {
            IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS =
                    getIntegerValueFromProperty(IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS_PROPERTY);
            NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS =
                    getIntegerValueFromProperty(NON_IDENTIFYING_STRING_TABLE_MAXIMUM_ITEMS_PROPERTY);
            NON_IDENTIFYING_STRING_TABLE_MAXIMUM_CHARACTERS =
                    getIntegerValueFromProperty(NON_IDENTIFYING_STRING_TABLE_MAXIMUM_CHARACTERS_PROPERTY);
        }
    }
}
