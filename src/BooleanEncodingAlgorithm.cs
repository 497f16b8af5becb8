/*
 * Converts arrays of booleans to and from packed bits, streams and whitespace-separated text.
 * The first four bits of the first octet count the unused bits at the end of the last octet (0 to
 * 7); the values follow one bit each, 1 for true, most significant bit first, starting at the
 * fifth bit of the first octet. So n values take (4 + n + 7) / 8 octets, and the value count can
 * only be told from the octet length together with the first octet. Text values are true or false
 * separated by single spaces; reading accepts whatever XmlConvert.ToBoolean accepts. The
 * Object-typed overrides check or cast their argument to bool[] and pass it to the typed helpers.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class BooleanEncodingAlgorithm:BuiltInEncodingAlgorithm
	{
		/// <summary>
		/// The octet length alone does not tell how many bits of the last octet are unused, so
		/// this is not supported; use the overload that also takes the first octet.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary>
		/// Example: 2 octets whose first octet is 0x5_ (5 unused bits) hold 16 - 4 - 5 = 7
		/// values. A zero length, or an unused bit count above 7 or larger than the octets can
		/// hold, throws EncodingAlgorithmException.
		/// </summary>
		public int getPrimitiveLengthFromOctetLength(int octetLength, int firstOctet)
		{
			if (octetLength == 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthIsZero"));
			}
			int unusedBits = (firstOctet >> 4) & 0x0F;
			int primitiveLength = (octetLength * 8) - 4 - unusedBits;
			if (unusedBits > 7 || primitiveLength < 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_unusedBits", new Object[] { unusedBits, octetLength }));
			}
			return primitiveLength;
		}
		
		/// <summary>
		/// Four bits for the unused bit count plus one bit a value, rounded up to whole octets:
		/// 0 values need 1 octet, 4 need 1, 5 need 2 and 12 need 2.
		/// </summary>
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return (4 + primitiveLength + 7) / 8;
		}
		
		public override Object decodeFromBytes(byte[] b, int start, int length)
		{
			// The length check runs before any bit is read. The first octet is read only when
			// there is one.
			int firstOctet = (length > 0) ? b[start] : 0;
			bool[] bdata = new bool[getPrimitiveLengthFromOctetLength(length, firstOctet)];
			decodeFromBytesToBooleanArray(bdata, 0, b, start, length);
			
			return bdata;
		}
		
		public override Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToBooleanArray(s);
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is bool[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotBooleanArray"));
			}
			bool[] bdata = (bool[]) data;
			encodeToOutputStreamFromBooleanArray(bdata, s);
		}
		
		/// <summary>
		/// The text is copied into a string and split into words; the listener parses each word
		/// with XmlConvert.ToBoolean, so true, false, 1 and 0 are read and any other word throws
		/// FormatException.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = new System.String(ch, start, length);
			System.Collections.ArrayList booleanList = new System.Collections.ArrayList();
			
			matchWhiteSpaceDelimitedWords(s, new BooleanWordListener(s, start, booleanList, this));
			
			return generateArrayFromList(booleanList);
		}
		
		/// <summary>
		/// Receives word boundaries as positions within cb and appends each parsed boolean to the
		/// shared list.
		/// </summary>
		private class BooleanWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			public BooleanWordListener(System.String cb, int start, System.Collections.ArrayList booleanList, BooleanEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, booleanList, enclosingInstance);
			}
			private void  InitBlock(System.String cb, int start, System.Collections.ArrayList booleanList, BooleanEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.booleanList = booleanList;
				this.enclosingInstance = enclosingInstance;
			}
			private System.String cb;
			private int start;
			private System.Collections.ArrayList booleanList;
			private BooleanEncodingAlgorithm enclosingInstance;
			public BooleanEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
			}
			
			/// <summary>
			/// Example: for "true 0" the words [0,4) and [5,6) add true and false.
			/// </summary>
			public virtual void  word(int start, int end)
			{
				System.String s = cb.Substring(start, (end) - (start));
				booleanList.Add(System.Xml.XmlConvert.ToBoolean(s));
			}
		}
		
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is bool[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotBooleanArray"));
			}
			bool[] bdata = (bool[]) data;
			convertToCharactersFromBooleanArray(bdata, s);
		}
		
		public void  decodeFromBytesToBooleanArray(bool[] bdata, int bstart, byte[] b, int start, int length)
		{
			// The value count comes from the first octet, and bdata must have room for that many
			// from bstart. Bit 4 + i of the data, counted from the most significant bit of b[start],
			// holds value i. Example: 0x7A 0x80 has 7 unused bits and gives true, false, true,
			// false, true.
			int bLength = (length * 8) - 4 - ((b[start] >> 4) & 0x0F);
			for (int i = 0; i < bLength; i++)
			{
				int bit = 4 + i;
				bdata[bstart++] = (b[start + (bit >> 3)] & (0x80 >> (bit & 7))) != 0;
			}
		}
		
		public bool[] decodeFromInputStreamToBooleanArray(System.IO.Stream s)
		{
			// The value count is known only once the last octet has been read, so the whole stream
			// is read first and then decoded as bytes; an empty stream has no first octet and
			// throws EncodingAlgorithmException.
			System.IO.MemoryStream octets = new System.IO.MemoryStream();
			byte[] b = new byte[256];
			int n;
			while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != - 1)
			{
				octets.Write(b, 0, n);
			}
			return (bool[]) decodeFromBytes(octets.GetBuffer(), 0, (int) octets.Length);
		}
		
		public void  encodeToOutputStreamFromBooleanArray(bool[] bdata, System.IO.Stream s)
		{
			byte[] b = new byte[getOctetLengthFromPrimitiveLength(bdata.Length)];
			encodeToBytesFromBooleanArray(bdata, 0, bdata.Length, b, 0);
			s.Write(b, 0, b.Length);
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a bool[] fails the cast with InvalidCastException.
			encodeToBytesFromBooleanArray((bool[]) array, astart, alength, b, start);
		}
		
		/// <summary>
		/// Writes alength booleans from astart into getOctetLengthFromPrimitiveLength(alength)
		/// bytes from b[start]; those bytes are cleared first, so b may hold anything there.
		/// Example: true, false, true, false, true becomes 0x7A 0x80.
		/// </summary>
		public void  encodeToBytesFromBooleanArray(bool[] bdata, int astart, int alength, byte[] b, int start)
		{
			int octetLength = getOctetLengthFromPrimitiveLength(alength);
			int unusedBits = (octetLength * 8) - 4 - alength;
			for (int i = 0; i < octetLength; i++)
			{
				b[start + i] = 0;
			}
			b[start] = (byte) (unusedBits << 4);
			
			for (int i = 0; i < alength; i++)
			{
				if (bdata[astart + i])
				{
					int bit = 4 + i;
					b[start + (bit >> 3)] |= (byte) (0x80 >> (bit & 7));
				}
			}
		}
		
		public void  convertToCharactersFromBooleanArray(bool[] bdata, System.Text.StringBuilder s)
		{
			// bMax marks the last value so no trailing space is written; an empty array gives bMax
			// -1 and appends nothing.
			int bMax = bdata.Length - 1;
			
			for (int i = 0; i <= bMax; i++)
			{
				s.Append(bdata[i] ? "true" : "false");
				if (i != bMax)
				{
					s.Append(' ');
				}
			}
		}
		
		public bool[] generateArrayFromList(System.Collections.ArrayList array)
		{
			bool[] bdata = new bool[array.Count];
			for (int i = 0; i < bdata.Length; i++)
			{
				// Unboxes each item, so list items must be boxed booleans or the cast throws.
				bdata[i] = (bool) array[i];
			}
			return bdata;
		}
	}
}
