/*
 * Converts arrays of 64-bit floating point numbers to and from IEEE 754 double-precision bytes,
 * streams and whitespace-separated text. Each double takes eight octets, sign and exponent first,
 * and its bits are copied as they are, so NaN payloads and negative zero survive. The text uses
 * XmlConvert, which writes INF, -INF and NaN for the special values and is the same on every
 * machine whatever its culture. The Object-typed overrides check or cast their argument to
 * double[] and pass it to the typed helpers.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class DoubleEncodingAlgorithm:IEEE754FloatingPointEncodingAlgorithm
	{
		/// <summary>
		/// Example: 16 octets give 2 doubles; 12 octets throw EncodingAlgorithmException.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			if (octetLength % DOUBLE_SIZE != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfDouble", new Object[] { DOUBLE_SIZE }));
			}
			return octetLength / DOUBLE_SIZE;
		}
		
		/// <summary>
		/// Eight octets per double, so 3 doubles need 24 octets.
		/// </summary>
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength * DOUBLE_SIZE;
		}
		
		public override Object decodeFromBytes(byte[] b, int start, int length)
		{
			// The length check runs before any byte is read.
			double[] ddata = new double[getPrimitiveLengthFromOctetLength(length)];
			decodeFromBytesToDoubleArray(ddata, 0, b, start, length);
			
			return ddata;
		}
		
		public override Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToDoubleArray(s);
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is double[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotDoubleArray"));
			}
			double[] ddata = (double[]) data;
			encodeToOutputStreamFromDoubleArray(ddata, s);
		}
		
		/// <summary>
		/// The text is copied into a string and split into words; the listener parses each word
		/// with XmlConvert.ToDouble, so a word that is not a number throws FormatException.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = new System.String(ch, start, length);
			System.Collections.ArrayList doubleList = new System.Collections.ArrayList();
			
			matchWhiteSpaceDelimitedWords(s, new DoubleWordListener(s, start, doubleList, this));
			
			return generateArrayFromList(doubleList);
		}
		
		/// <summary>
		/// Receives word boundaries as positions within cb and appends each parsed double to the
		/// shared list.
		/// </summary>
		private class DoubleWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			public DoubleWordListener(System.String cb, int start, System.Collections.ArrayList doubleList, DoubleEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, doubleList, enclosingInstance);
			}
			private void  InitBlock(System.String cb, int start, System.Collections.ArrayList doubleList, DoubleEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.doubleList = doubleList;
				this.enclosingInstance = enclosingInstance;
			}
			private System.String cb;
			private int start;
			private System.Collections.ArrayList doubleList;
			private DoubleEncodingAlgorithm enclosingInstance;
			public DoubleEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
			}
			
			/// <summary>
			/// Example: for "2.5 -INF" the words [0,3) and [4,8) add 2.5 and negative infinity.
			/// </summary>
			public virtual void  word(int start, int end)
			{
				System.String s = cb.Substring(start, (end) - (start));
				doubleList.Add(System.Xml.XmlConvert.ToDouble(s));
			}
		}
		
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is double[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotDoubleArray"));
			}
			double[] ddata = (double[]) data;
			convertToCharactersFromDoubleArray(ddata, s);
		}
		
		public void  decodeFromBytesToDoubleArray(double[] ddata, int dstart, byte[] b, int start, int length)
		{
			// Only whole groups of eight octets are decoded; ddata must have room from dstart.
			// Example: bytes 7F F0 00 00 00 00 00 00 give positive infinity.
			int dLength = length / DOUBLE_SIZE;
			for (int i = 0; i < dLength; i++)
			{
				ddata[dstart++] = toDouble(b, start);
				start += DOUBLE_SIZE;
			}
		}
		
		public double[] decodeFromInputStreamToDoubleArray(System.IO.Stream s)
		{
			System.Collections.ArrayList doubleList = new System.Collections.ArrayList();
			byte[] b = new byte[DOUBLE_SIZE];
			
			int n;
			// Loops until ReadInput returns -1 at the start of a value.
			while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != - 1)
			{
				// Tops up a short read; the end of the stream in the middle of a value throws
				// EndOfStreamException, so the stream length must be a multiple of eight.
				while (n != DOUBLE_SIZE)
				{
					int m = SupportClass.ReadInput(s, b, n, DOUBLE_SIZE - n);
					if (m == - 1)
					{
						throw new System.IO.EndOfStreamException();
					}
					n += m;
				}
				
				doubleList.Add(toDouble(b, 0));
			}
			return generateArrayFromList(doubleList);
		}
		
		public void  encodeToOutputStreamFromDoubleArray(double[] ddata, System.IO.Stream s)
		{
			byte[] b = new byte[DOUBLE_SIZE];
			for (int i = 0; i < ddata.Length; i++)
			{
				encodeToBytesFromDoubleArray(ddata, i, 1, b, 0);
				s.Write(b, 0, DOUBLE_SIZE);
			}
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a double[] fails the cast with InvalidCastException.
			encodeToBytesFromDoubleArray((double[]) array, astart, alength, b, start);
		}
		
		/// <summary>
		/// Writes alength doubles from astart; b needs 8*alength free bytes from start. Example:
		/// 2.5 becomes 40 04 00 00 00 00 00 00.
		/// </summary>
		public void  encodeToBytesFromDoubleArray(double[] ddata, int astart, int alength, byte[] b, int start)
		{
			int end = astart + alength;
			for (int i = astart; i < end; i++)
			{
				long bits = System.BitConverter.DoubleToInt64Bits(ddata[i]);
				// The shift is arithmetic, but the mask keeps only the wanted eight bits.
				for (int shift = 56; shift >= 0; shift -= 8)
				{
					b[start++] = (byte) ((bits >> shift) & 0xFF);
				}
			}
		}
		
		public void  convertToCharactersFromDoubleArray(double[] ddata, System.Text.StringBuilder s)
		{
			// dMax marks the last value so no trailing space is written; an empty array gives dMax
			// -1 and appends nothing.
			int dMax = ddata.Length - 1;
			
			for (int i = 0; i <= dMax; i++)
			{
				s.Append(System.Xml.XmlConvert.ToString(ddata[i]));
				if (i != dMax)
				{
					s.Append(' ');
				}
			}
		}
		
		public double[] generateArrayFromList(System.Collections.ArrayList array)
		{
			double[] ddata = new double[array.Count];
			for (int i = 0; i < ddata.Length; i++)
			{
				// Unboxes each item, so list items must be boxed doubles or the cast throws.
				ddata[i] = (double) array[i];
			}
			return ddata;
		}
		
		/// <summary>
		/// Reads the eight octets at b[start] as the big-endian bits of one double; each byte is
		/// widened to long before its shift, so the high bytes are not lost.
		/// </summary>
		private static double toDouble(byte[] b, int start)
		{
			long bits = 0;
			for (int i = 0; i < DOUBLE_SIZE; i++)
			{
				bits = (bits << 8) | (long) (b[start + i] & 0xFF);
			}
			return System.BitConverter.Int64BitsToDouble(bits);
		}
	}
}
