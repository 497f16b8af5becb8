/*
 * Converts arrays of 64-bit integers to and from big-endian bytes, streams and
 * whitespace-separated decimal text. Each long takes eight octets in two's complement, most
 * significant first, so octet lengths must be multiples of eight. Values that are parsed or
 * streamed are first gathered in a list and then copied into a long[] by generateArrayFromList.
 * The Object-typed overrides check or cast their argument to long[] and pass it to the typed
 * helpers. UUIDEncodingAlgorithm builds on this class and narrows the length check.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class LongEncodingAlgorithm:IntegerEncodingAlgorithm
	{
		/// <summary>
		/// Example: 16 octets give 2 longs; 12 octets throw EncodingAlgorithmException.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			if (octetLength % LONG_SIZE != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfLong", new Object[] { LONG_SIZE }));
			}
			return octetLength / LONG_SIZE;
		}
		
		/// <summary>
		/// Eight octets per long, so 3 longs need 24 octets.
		/// </summary>
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength * LONG_SIZE;
		}
		
		public override Object decodeFromBytes(byte[] b, int start, int length)
		{
			// The length check is the virtual one, so a subclass's stricter rule applies here too,
			// and it runs before any byte is read.
			long[] ldata = new long[getPrimitiveLengthFromOctetLength(length)];
			decodeFromBytesToLongArray(ldata, 0, b, start, length);
			
			return ldata;
		}
		
		public override Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToLongArray(s);
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is long[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotLongArray"));
			}
			long[] ldata = (long[]) data;
			encodeToOutputStreamFromLongArray(ldata, s);
		}
		
		/// <summary>
		/// The text is copied into a string and split into words; the listener parses each word
		/// with Int64.Parse, so a non-numeric or out-of-range word throws.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = new System.String(ch, start, length);
			System.Collections.ArrayList longList = new System.Collections.ArrayList();
			
			matchWhiteSpaceDelimitedWords(s, new LongWordListener(s, start, longList, this));
			
			return generateArrayFromList(longList);
		}
		
		/// <summary>
		/// Receives word boundaries as positions within cb and appends each parsed long to the
		/// shared list.
		/// </summary>
		private class LongWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			public LongWordListener(System.String cb, int start, System.Collections.ArrayList longList, LongEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, longList, enclosingInstance);
			}
			private void  InitBlock(System.String cb, int start, System.Collections.ArrayList longList, LongEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.longList = longList;
				this.enclosingInstance = enclosingInstance;
			}
			private System.String cb;
			private int start;
			private System.Collections.ArrayList longList;
			private LongEncodingAlgorithm enclosingInstance;
			public LongEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
			}
			
			/// <summary>
			/// Example: for "12 -7" the words [0,2) and [3,5) add 12L and -7L.
			/// </summary>
			public virtual void  word(int start, int end)
			{
				System.String s = cb.Substring(start, (end) - (start));
				longList.Add(System.Int64.Parse(s));
			}
		}
		
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is long[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotLongArray"));
			}
			long[] ldata = (long[]) data;
			convertToCharactersFromLongArray(ldata, s);
		}
		
		public void  decodeFromBytesToLongArray(long[] ldata, int istart, byte[] b, int start, int length)
		{
			// Only whole groups of eight octets are decoded; ldata must have room from istart.
			// Example: bytes 00 00 00 00 00 00 01 02 give 258, and eight 0xFF bytes give -1.
			int lLength = length / LONG_SIZE;
			for (int i = 0; i < lLength; i++)
			{
				ldata[istart++] = toLong(b, start);
				start += LONG_SIZE;
			}
		}
		
		public long[] decodeFromInputStreamToLongArray(System.IO.Stream s)
		{
			System.Collections.ArrayList longList = new System.Collections.ArrayList();
			byte[] b = new byte[LONG_SIZE];
			
			int n;
			// Loops until ReadInput returns -1 at the start of a value.
			while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != - 1)
			{
				// Tops up a short read; the end of the stream in the middle of a value throws
				// EndOfStreamException, so the stream length must be a multiple of eight.
				while (n != LONG_SIZE)
				{
					int m = SupportClass.ReadInput(s, b, n, LONG_SIZE - n);
					if (m == - 1)
					{
						throw new System.IO.EndOfStreamException();
					}
					n += m;
				}
				
				longList.Add(toLong(b, 0));
			}
			return generateArrayFromList(longList);
		}
		
		public void  encodeToOutputStreamFromLongArray(long[] ldata, System.IO.Stream s)
		{
			byte[] b = new byte[LONG_SIZE];
			for (int i = 0; i < ldata.Length; i++)
			{
				encodeToBytesFromLongArray(ldata, i, 1, b, 0);
				s.Write(b, 0, LONG_SIZE);
			}
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a long[] fails the cast with InvalidCastException.
			encodeToBytesFromLongArray((long[]) array, astart, alength, b, start);
		}
		
		/// <summary>
		/// Writes alength longs from astart; b needs 8*alength free bytes from start. Example: 258
		/// becomes 00 00 00 00 00 00 01 02.
		/// </summary>
		public void  encodeToBytesFromLongArray(long[] ldata, int astart, int alength, byte[] b, int start)
		{
			int end = astart + alength;
			for (int i = astart; i < end; i++)
			{
				long l = ldata[i];
				// The shift is arithmetic, but the mask keeps only the wanted eight bits, so
				// negative values encode fine: -1 writes eight 0xFF bytes.
				for (int shift = 56; shift >= 0; shift -= 8)
				{
					b[start++] = (byte) ((l >> shift) & 0xFF);
				}
			}
		}
		
		public void  convertToCharactersFromLongArray(long[] ldata, System.Text.StringBuilder s)
		{
			// lMax marks the last value so no trailing space is written; an empty array gives lMax
			// -1 and appends nothing.
			int lMax = ldata.Length - 1;
			
			for (int i = 0; i <= lMax; i++)
			{
				s.Append(System.Convert.ToString(ldata[i]));
				if (i != lMax)
				{
					s.Append(' ');
				}
			}
		}
		
		public long[] generateArrayFromList(System.Collections.ArrayList array)
		{
			long[] ldata = new long[array.Count];
			for (int i = 0; i < ldata.Length; i++)
			{
				// Unboxes each item, so list items must be boxed longs or the cast throws.
				ldata[i] = (long) array[i];
			}
			return ldata;
		}
		
		/// <summary>
		/// Reads the eight octets at b[start] as one big-endian long; each byte is widened to long
		/// before its shift, so the high bytes are not lost.
		/// </summary>
		private static long toLong(byte[] b, int start)
		{
			long l = 0;
			for (int i = 0; i < LONG_SIZE; i++)
			{
				l = (l << 8) | (long) (b[start + i] & 0xFF);
			}
			return l;
		}
	}
}
