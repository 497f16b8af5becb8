/*
 * Classifies the first octet of an encoded string for the Decoder's switches: each table maps an
 * octet to the case that reads what follows it, and -1 to an octet that starts no such string.
 */
namespace Sysalin.FastInfoset
{
	internal class DecoderStateTables
	{
		/// <summary> Non-identifying string on the first bit: 0-2 UTF-8 small, medium and large
		/// lengths, 3-5 the same in UTF-16, 6 restricted alphabet, 7 encoding algorithm, 8-10
		/// small, medium and large indexes, 11 the empty string.
		/// </summary>
		public static readonly int[] NISTRING = new int[256];
		
		/// <summary> Identifying string on the first bit: 0-2 small, medium and large literal
		/// lengths, 3-5 small, medium and large indexes.
		/// </summary>
		public static readonly int[] ISTRING = new int[256];
		
		/// <summary> As ISTRING, with the literals of the reserved prefixes and namespace names
		/// told apart by length: 6 for 3 octets (xml), 7 for 5 (xmlns), 8 for 29 (the xmlns
		/// namespace), 9 for 36 (the XML namespace), and 10 for index 0.
		/// </summary>
		public static readonly int[] ISTRING_PREFIX_NAMESPACE = new int[256];
		
		static DecoderStateTables()
		{
			fill(NISTRING, 0x00, 0xFF, - 1);
			fill(NISTRING, 0x00, 0x07, 0);
			fill(NISTRING, 0x40, 0x47, 0);
			NISTRING[0x08] = NISTRING[0x48] = 1;
			NISTRING[0x0C] = NISTRING[0x4C] = 2;
			fill(NISTRING, 0x10, 0x17, 3);
			fill(NISTRING, 0x50, 0x57, 3);
			NISTRING[0x18] = NISTRING[0x58] = 4;
			NISTRING[0x1C] = NISTRING[0x5C] = 5;
			fill(NISTRING, 0x20, 0x2F, 6);
			fill(NISTRING, 0x60, 0x6F, 6);
			fill(NISTRING, 0x30, 0x3F, 7);
			fill(NISTRING, 0x70, 0x7F, 7);
			fill(NISTRING, 0x80, 0xBF, 8);
			fill(NISTRING, 0xC0, 0xDF, 9);
			fill(NISTRING, 0xE0, 0xEF, 10);
			NISTRING[0xFF] = 11;
			
			fill(ISTRING, 0x00, 0xFF, - 1);
			fill(ISTRING, 0x00, 0x3F, 0);
			ISTRING[0x40] = 1;
			ISTRING[0x60] = 2;
			fill(ISTRING, 0x80, 0xBF, 3);
			fill(ISTRING, 0xC0, 0xDF, 4);
			fill(ISTRING, 0xE0, 0xEF, 5);
			
			System.Array.Copy(ISTRING, ISTRING_PREFIX_NAMESPACE, 256);
			ISTRING_PREFIX_NAMESPACE[0x02] = 6;
			ISTRING_PREFIX_NAMESPACE[0x04] = 7;
			ISTRING_PREFIX_NAMESPACE[0x1C] = 8;
			ISTRING_PREFIX_NAMESPACE[0x23] = 9;
			ISTRING_PREFIX_NAMESPACE[0x80] = 10;
		}
		
		private static void  fill(int[] table, int first, int last, int value)
		{
			for (int i = first; i <= last; i++)
			{
				table[i] = value;
			}
		}
	}
}
