/*
 * Collects the numeric vocabulary of the binary format: identifier octets with their masks, flag
 * bits, index ranges for encoding algorithms and restricted alphabets, and limit and flag tables
 * for the length and integer families named after the 2nd, 3rd, 4th, 5th and 7th bit. The static
 * constructor fills the readonly arrays from these constants. It also builds character lookup
 * tables for two fixed alphabets and stores the UTF-8 bytes of nine fixed XML declarations.
 */
using System;
using System.Text;


namespace Sysalin.FastInfoset
{
	#region EncodingConstants Class
	internal class EncodingConstants
	{
		/// <summary>
		/// Reserved xml and xmlns prefixes with their fixed namespace names; the static constructor
		/// derives lengths and char arrays from them.
		/// </summary>
		public const String XML_NAMESPACE_PREFIX = "xml";
		public const String XML_NAMESPACE_NAME = "http://www.w3.org/XML/1998/namespace";
		public const String XMLNS_NAMESPACE_PREFIX = "xmlns";
		public const String XMLNS_NAMESPACE_NAME = "http://www.w3.org/2000/xmlns/";

		// Document flags
		public const int DOCUMENT_ADDITIONAL_DATA_FLAG = 0x40;
		public const int DOCUMENT_INITIAL_VOCABULARY_FLAG = 0x20;
		public const int DOCUMENT_NOTATIONS_FLAG = 0x10;
		public const int DOCUMENT_UNPARSED_ENTITIES_FLAG = 0x08;
		public const int DOCUMENT_CHARACTER_ENCODING_SCHEME = 0x04;
		public const int DOCUMENT_STANDALONE_FLAG = 0x02;
		public const int DOCUMENT_VERSION_FLAG = 0x01;

		// Initial vocabulary flags
		public const int INITIAL_VOCABULARY_EXTERNAL_VOCABULARY_FLAG = 0x10;
		public const int INITIAL_VOCABULARY_RESTRICTED_ALPHABETS_FLAG = 0x08;
		public const int INITIAL_VOCABULARY_ENCODING_ALGORITHMS_FLAG = 0x04;
		public const int INITIAL_VOCABULARY_PREFIXES_FLAG = 0x02;
		public const int INITIAL_VOCABULARY_NAMESPACE_NAMES_FLAG = 0x01;
		public const int INITIAL_VOCABULARY_LOCAL_NAMES_FLAG = 0x80;
		public const int INITIAL_VOCABULARY_OTHER_NCNAMES_FLAG = 0x40;
		public const int INITIAL_VOCABULARY_OTHER_URIS_FLAG = 0x20;
		public const int INITIAL_VOCABULARY_ATTRIBUTE_VALUES_FLAG = 0x10;
		public const int INITIAL_VOCABULARY_CONTENT_CHARACTER_CHUNKS_FLAG = 0x08;
		public const int INITIAL_VOCABULARY_OTHER_STRINGS_FLAG = 0x04;
		public const int INITIAL_VOCABULARY_ELEMENT_NAME_SURROGATES_FLAG = 0x02;
		public const int INITIAL_VOCABULARY_ATTRIBUTE_NAME_SURROGATES_FLAG = 0x01;

		public const int NAME_SURROGATE_PREFIX_FLAG = 0x02;
		public const int NAME_SURROGATE_NAME_FLAG = 0x01;

		// Notations
		public const int NOTATIONS = 0xC0;
		public const int NOTATIONS_MASK = 0xFC;
		public const int NOTATIONS_SYSTEM_IDENTIFIER_FLAG = 0x02;
		public const int NOTATIONS_PUBLIC_IDENTIFIER_FLAG = 0x01;

		// Unparsed entities
		public const int UNPARSED_ENTITIES = 0xD0;
		public const int UNPARSED_ENTITIES_MASK = 0xFE;
		public const int UNPARSED_ENTITIES_PUBLIC_IDENTIFIER_FLAG = 0x01;

		// Processing instructions
		public const int PROCESSING_INSTRUCTION = 0xE1;
		public const int PROCESSING_INSTRUCTION_MASK = 0xFF;

		// Comments
		public const int COMMENT = 0xE2;
		public const int COMMENT_MASK = 0xFF;

		// Document type declarations
		public const int DOCUMENT_TYPE_DECLARATION = 0xC4;
		public const int DOCUMENT_TYPE_DECLARATION_MASK = 0xFC;
		public const int DOCUMENT_TYPE_SYSTEM_IDENTIFIER_FLAG = 0x02;
		public const int DOCUMENT_TYPE_PUBLIC_IDENTIFIER_FLAG = 0x01;

		// Elements
		public const int ELEMENT = 0x00;
		public const int ELEMENT_ATTRIBUTE_FLAG = 0x40;
		/// <summary>
		/// ELEMENT_LITERAL_QNAME_FLAG is ELEMENT_NAMESPACES_FLAG plus 0x04, so testing with &amp;
		/// 0x38 alone cannot tell the two apart.
		/// </summary>
		public const int ELEMENT_NAMESPACES_FLAG = 0x38;
		public const int ELEMENT_LITERAL_QNAME_FLAG = 0x3C;

		// Namespace attributes
		public const int NAMESPACE_ATTRIBUTE = 0xCC;
		public const int NAMESPACE_ATTRIBUTE_MASK = 0xFC;
		public const int NAMESPACE_ATTRIBUTE_PREFIX_NAME_MASK = 0x03;
		public const int NAMESPACE_ATTRIBUTE_PREFIX_FLAG = 0x02;
		public const int NAMESPACE_ATTRIBUTE_NAME_FLAG = 0x01;

		public const int ATTRIBUTE_LITERAL_QNAME_FLAG = 0x78;

		/// <summary>
		/// 0x03 extracts both bits, so a result of 0x03 means a prefix and a namespace name are
		/// both present.
		/// </summary>
		public const int LITERAL_QNAME_PREFIX_NAMESPACE_NAME_MASK = 0x03;
		public const int LITERAL_QNAME_PREFIX_FLAG = 0x02;
		public const int LITERAL_QNAME_NAMESPACE_NAME_FLAG = 0x01;

		// Character chunks
		public const int CHARACTER_CHUNK = 0x80;
		public const int CHARACTER_CHUNK_ADD_TO_TABLE_FLAG = 0x10;
		/// <summary>
		/// These four values fill the two-bit field 0x0C rather than acting as separate bits. UTF-8
		/// is 0x00 and cannot be detected with &amp;, so the field is masked with 0x0C and
		/// compared; add-to-table (0x10) is a separate bit.
		/// </summary>
		public const int CHARACTER_CHUNK_UTF_8_FLAG = 0x00;
		public const int CHARACTER_CHUNK_UTF_16_FLAG = 0x04;
		public const int CHARACTER_CHUNK_RESTRICTED_ALPHABET_FLAG = 0x08;
		public const int CHARACTER_CHUNK_ENCODING_ALGORITHM_FLAG = 0x0C;

		// Unexpanded entity references
		public const int UNEXPANDED_ENTITY_REFERENCE = 0xC8;
		public const int UNEXPANDED_ENTITY_REFERENCE_MASK = 0xFC;
		public const int UNEXPANDED_ENTITY_SYSTEM_IDENTIFIER_FLAG = 0x02;
		public const int UNEXPANDED_ENTITY_PUBLIC_IDENTIFIER_FLAG = 0x01;

		// Non identifying strings
		public const int NISTRING_ADD_TO_TABLE_FLAG = 0x40;
		/// <summary>
		/// Likewise the encodings fill the two-bit field 0x30 with UTF-8 as 0x00, so they are told
		/// apart by masking with 0x30; add-to-table is the separate bit 0x40.
		/// </summary>
		public const int NISTRING_UTF_8_FLAG = 0x00;
		public const int NISTRING_UTF_16_FLAG = 0x10;
		public const int NISTRING_RESTRICTED_ALPHABET_FLAG = 0x20;
		public const int NISTRING_ENCODING_ALGORITHM_FLAG = 0x30;

		public const int TERMINATOR = 0xF0;
		public const int DOUBLE_TERMINATOR = 0xFF;

		/// <summary>
		/// Built-in algorithm indices run up to 9 and application ones from 32 to 255, so 10 to 31
		/// fall in neither range. Restricted alphabets follow the same pattern, with 1 as the
		/// built-in end.
		/// </summary>
		public const int ENCODING_ALGORITHM_BUILTIN_END = 9;
		public const int ENCODING_ALGORITHM_APPLICATION_START = 32;
		public const int ENCODING_ALGORITHM_APPLICATION_MAX = 255;

		public const int RESTRICTED_ALPHABET_BUILTIN_END = 1;
		public const int RESTRICTED_ALPHABET_APPLICATION_START = 32;
		public const int RESTRICTED_ALPHABET_APPLICATION_MAX = 255;

		// Octet string length
		public const int OCTET_STRING_LENGTH_SMALL_LIMIT = 0;
		public const int OCTET_STRING_LENGTH_MEDIUM_LIMIT = 1;
		public const int OCTET_STRING_LENGTH_MEDIUM_FLAG = 2;
		public const int OCTET_STRING_LENGTH_LARGE_FLAG = 3;

		/// <summary>
		/// 0x100000000 is 2^32, too large for int, so it is declared long.
		/// </summary>
		public const long OCTET_STRING_MAXIMUM_LENGTH = 0x100000000L;

		public const int OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT = 65;
		/// <summary>
		/// Each medium limit adds 256 to its small limit: 321 here, 265 for the 5th bit and 259 for
		/// the 7th.
		/// </summary>
		public const int OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT = 256 + OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT;
		public const int OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_FLAG = 0x40;
		public const int OCTET_STRING_LENGTH_2ND_BIT_LARGE_FLAG = 0x60;
		public const int OCTET_STRING_LENGTH_2ND_BIT_SMALL_MASK = 0x1F;

		public const int OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT = 9;
		public const int OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT = 256 + OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT;
		public const int OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_FLAG = 0x08;
		public const int OCTET_STRING_LENGTH_5TH_BIT_LARGE_FLAG = 0x0C;
		public const int OCTET_STRING_LENGTH_5TH_BIT_SMALL_MASK = 0x07;

		public const int OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT = 3;
		public const int OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_LIMIT = 256 + OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT;
		public const int OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_FLAG = 0x02;
		public const int OCTET_STRING_LENGTH_7TH_BIT_LARGE_FLAG = 0x03;
		public const int OCTET_STRING_LENGTH_7TH_BIT_SMALL_MASK = 0x01;

		// Integers
		public const int INTEGER_SMALL_LIMIT = 0;
		public const int INTEGER_MEDIUM_LIMIT = 1;
		public const int INTEGER_LARGE_LIMIT = 2;
		public const int INTEGER_MEDIUM_FLAG = 3;
		public const int INTEGER_LARGE_FLAG = 4;
		public const int INTEGER_LARGE_LARGE_FLAG = 5;

		/// <summary>
		/// 0x100000 is 2^20 = 1048576; the static constructor also uses it as
		/// INTEGER_2ND_BIT_LARGE_LIMIT.
		/// </summary>
		public const int INTEGER_MAXIMUM_SIZE = 0x100000;

		/// <summary>
		/// The medium limit is 8192 + 64 = 8256; the small, medium and large masks keep 6, 5 and 4
		/// low bits.
		/// </summary>
		public const int INTEGER_2ND_BIT_SMALL_LIMIT = 64;
		public const int INTEGER_2ND_BIT_MEDIUM_LIMIT = 8192 + INTEGER_2ND_BIT_SMALL_LIMIT;
		public const int INTEGER_2ND_BIT_MEDIUM_FLAG = 0x40;
		public const int INTEGER_2ND_BIT_LARGE_FLAG = 0x60;
		public const int INTEGER_2ND_BIT_SMALL_MASK = 0x3F;
		public const int INTEGER_2ND_BIT_MEDIUM_MASK = 0x1F;
		public const int INTEGER_2ND_BIT_LARGE_MASK = 0x0F;

		public const int INTEGER_3RD_BIT_SMALL_LIMIT = 32;
		/// <summary>
		/// Limits are cumulative: 2048 + 32 = 2080 and 524288 + 2080 = 526368.
		/// </summary>
		public const int INTEGER_3RD_BIT_MEDIUM_LIMIT = 2048 + INTEGER_3RD_BIT_SMALL_LIMIT;
		public const int INTEGER_3RD_BIT_LARGE_LIMIT = 524288 + INTEGER_3RD_BIT_MEDIUM_LIMIT;
		public const int INTEGER_3RD_BIT_MEDIUM_FLAG = 0x20;
		public const int INTEGER_3RD_BIT_LARGE_FLAG = 0x28;
		public const int INTEGER_3RD_BIT_LARGE_LARGE_FLAG = 0x30;
		public const int INTEGER_3RD_BIT_SMALL_MASK = 0x1F;
		public const int INTEGER_3RD_BIT_MEDIUM_MASK = 0x07;
		public const int INTEGER_3RD_BIT_LARGE_MASK = 0x07;
		public const int INTEGER_3RD_BIT_LARGE_LARGE_MASK = 0x0F;

		public const int INTEGER_4TH_BIT_SMALL_LIMIT = 16;
		/// <summary>
		/// Limits are cumulative here too: 1024 + 16 = 1040 and 262144 + 1040 = 263184.
		/// </summary>
		public const int INTEGER_4TH_BIT_MEDIUM_LIMIT = 1024 + INTEGER_4TH_BIT_SMALL_LIMIT;
		public const int INTEGER_4TH_BIT_LARGE_LIMIT = 262144 + INTEGER_4TH_BIT_MEDIUM_LIMIT;
		public const int INTEGER_4TH_BIT_MEDIUM_FLAG = 0x10;
		public const int INTEGER_4TH_BIT_LARGE_FLAG = 0x14;
		public const int INTEGER_4TH_BIT_LARGE_LARGE_FLAG = 0x18;
		public const int INTEGER_4TH_BIT_SMALL_MASK = 0x0F;
		public const int INTEGER_4TH_BIT_MEDIUM_MASK = 0x03;
		public const int INTEGER_4TH_BIT_LARGE_MASK = 0x03;

		public static readonly int XML_NAMESPACE_PREFIX_LENGTH;
		public static readonly int XML_NAMESPACE_NAME_LENGTH;
		public static readonly char[] XML_NAMESPACE_NAME_CHARS;
		public static readonly int XMLNS_NAMESPACE_PREFIX_LENGTH;
		public static readonly char[] XMLNS_NAMESPACE_PREFIX_CHARS;
		public static readonly int XMLNS_NAMESPACE_NAME_LENGTH;
		public static readonly char[] XMLNS_NAMESPACE_NAME_CHARS;

		public static readonly int[] OCTET_STRING_LENGTH_2ND_BIT_VALUES;
		public static readonly int[] OCTET_STRING_LENGTH_5TH_BIT_VALUES;
		public static readonly int[] OCTET_STRING_LENGTH_7TH_BIT_VALUES;

		public static readonly int INTEGER_2ND_BIT_LARGE_LIMIT;
		public static readonly int[] INTEGER_2ND_BIT_VALUES;
		public static readonly int[] INTEGER_3RD_BIT_VALUES;
		public static readonly int[] INTEGER_4TH_BIT_VALUES;

		public static int[] NUMERIC_CHARACTERS_TABLE;
		public static int[] DATE_TIME_CHARACTERS_TABLE;

		public static byte[] BINARY_HEADER;
		public static byte[][] XML_DECLARATION_VALUES;

		static EncodingConstants()
		{
			// Slot order is small limit, medium limit, medium flag, large flag, matching positions
			// 0 to 3.
			OCTET_STRING_LENGTH_2ND_BIT_VALUES = new int[]
			{
				OCTET_STRING_LENGTH_2ND_BIT_SMALL_LIMIT,
				OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_LIMIT,
				OCTET_STRING_LENGTH_2ND_BIT_MEDIUM_FLAG,
				OCTET_STRING_LENGTH_2ND_BIT_LARGE_FLAG
			};
			OCTET_STRING_LENGTH_5TH_BIT_VALUES = new int[]
			{
				OCTET_STRING_LENGTH_5TH_BIT_SMALL_LIMIT,
				OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_LIMIT,
				OCTET_STRING_LENGTH_5TH_BIT_MEDIUM_FLAG,
				OCTET_STRING_LENGTH_5TH_BIT_LARGE_FLAG
			};
			OCTET_STRING_LENGTH_7TH_BIT_VALUES = new int[]
			{
				OCTET_STRING_LENGTH_7TH_BIT_SMALL_LIMIT,
				OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_LIMIT,
				OCTET_STRING_LENGTH_7TH_BIT_MEDIUM_FLAG,
				OCTET_STRING_LENGTH_7TH_BIT_LARGE_FLAG
			};

			// This must run before the array below is built, because the array copies the field's
			// current value and would otherwise store 0 as the large limit.
			INTEGER_2ND_BIT_LARGE_LIMIT = INTEGER_MAXIMUM_SIZE;
			// The six slots follow the INTEGER_* positions; the 2nd-bit family has no large-large
			// flag, so slot 5 holds -1.
			INTEGER_2ND_BIT_VALUES = new int[]
			{
				INTEGER_2ND_BIT_SMALL_LIMIT,
				INTEGER_2ND_BIT_MEDIUM_LIMIT,
				INTEGER_2ND_BIT_LARGE_LIMIT,
				INTEGER_2ND_BIT_MEDIUM_FLAG,
				INTEGER_2ND_BIT_LARGE_FLAG,
				-1
			};
			INTEGER_3RD_BIT_VALUES = new int[]
			{
				INTEGER_3RD_BIT_SMALL_LIMIT,
				INTEGER_3RD_BIT_MEDIUM_LIMIT,
				INTEGER_3RD_BIT_LARGE_LIMIT,
				INTEGER_3RD_BIT_MEDIUM_FLAG,
				INTEGER_3RD_BIT_LARGE_FLAG,
				INTEGER_3RD_BIT_LARGE_LARGE_FLAG
			};
			INTEGER_4TH_BIT_VALUES = new int[]
			{
				INTEGER_4TH_BIT_SMALL_LIMIT,
				INTEGER_4TH_BIT_MEDIUM_LIMIT,
				INTEGER_4TH_BIT_LARGE_LIMIT,
				INTEGER_4TH_BIT_MEDIUM_FLAG,
				INTEGER_4TH_BIT_LARGE_FLAG,
				INTEGER_4TH_BIT_LARGE_LARGE_FLAG
			};

			BINARY_HEADER = new byte[] { 0xE0, 0, 0, 1 };

			initiateCharacterTables();
			initiateXMLDeclarationValues();

			XML_NAMESPACE_PREFIX_LENGTH = XML_NAMESPACE_PREFIX.Length;
			XML_NAMESPACE_NAME_LENGTH = XML_NAMESPACE_NAME.Length;
			XML_NAMESPACE_NAME_CHARS = XML_NAMESPACE_NAME.ToCharArray();

			XMLNS_NAMESPACE_PREFIX_LENGTH = XMLNS_NAMESPACE_PREFIX.Length;
			XMLNS_NAMESPACE_PREFIX_CHARS = XMLNS_NAMESPACE_PREFIX.ToCharArray();
			XMLNS_NAMESPACE_NAME_LENGTH = XMLNS_NAMESPACE_NAME.Length;
			XMLNS_NAMESPACE_NAME_CHARS = XMLNS_NAMESPACE_NAME.ToCharArray();
		}

		private static void initiateCharacterTables()
		{
			// Each character's position in its string becomes its table value: '0' to '9' map to 0
			// to 9, and in the numeric alphabet '-', '+', '.', 'E' and ' ' map to 10 to 14.
			String numericCharacters = "0123456789-+.E ";
			String dateTimeCharacters = "0123456789-:TZ ";

			NUMERIC_CHARACTERS_TABLE = createCharacterTable(numericCharacters);
			DATE_TIME_CHARACTERS_TABLE = createCharacterTable(dateTimeCharacters);
		}

		/// <summary>
		/// Builds a lookup indexed by character code, with one slot per code up to the highest in
		/// the alphabet and -1 for codes not in it. For the numeric alphabet the highest code is
		/// 'E' (69), giving 70 slots, so lookups of higher codes must check the length first. If a
		/// character repeats, its last position wins.
		/// </summary>
		private static int[] createCharacterTable(String alphabet)
		{
			int[] table = new int[maxCharacter(alphabet) + 1];
			for (int i = 0; i < table.Length; i++)
			{
				table[i] = -1;
			}
			for (int i = 0; i < alphabet.Length; i++)
			{
				table[alphabet[i]] = i;
			}
			return table;
		}

		private static int maxCharacter(String alphabet)
		{
			// Starts at 0, so an empty alphabet gives a one-slot table.
			int max = 0;
			for (int i = 0; i < alphabet.Length; i++)
			{
				if (max < alphabet[i])
				{
					max = alphabet[i];
				}
			}
			return max;
		}

		private static void initiateXMLDeclarationValues()
		{
			// XML_DECLARATION_VALUES keeps this order, so index i holds the bytes of
			// declarations[i]; all characters are ASCII, so each byte array is as long as its
			// string.
			String[] declarations = new String[]
			{
				"<?xml encoding='finf'?>",
				"<?xml version='1.0' encoding='finf'?>",
				"<?xml version='1.1' encoding='finf'?>",
				"<?xml encoding='finf' standalone='no'?>",
				"<?xml encoding='finf' standalone='yes'?>",
				"<?xml version='1.0' encoding='finf' standalone='no'?>",
				"<?xml version='1.1' encoding='finf' standalone='no'?>",
				"<?xml version='1.0' encoding='finf' standalone='yes'?>",
				"<?xml version='1.1' encoding='finf' standalone='yes'?>"
			};

			XML_DECLARATION_VALUES = new byte[declarations.Length][];
			try
			{
				for (int i = 0; i < declarations.Length; i++)
				{
					XML_DECLARATION_VALUES[i] = Encoding.UTF8.GetBytes(declarations[i]);
				}
			}
			catch (System.IO.IOException)
			{
			}
		}
	}
	#endregion
}
