/*
 * Converts arrays of 32-bit floating point numbers to and from IEEE 754 single-precision bytes,
 * streams and whitespace-separated text. Each float takes four octets, sign and exponent first,
 * and its bits are copied as they are, so NaN payloads and negative zero survive. The text uses
 * XmlConvert, which writes INF, -INF and NaN for the special values and is the same on every
 * machine whatever its culture. The Object-typed overrides check or cast their argument to
 * float[] and pass it to the typed helpers.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class FloatEncodingAlgorithm:IEEE754FloatingPointEncodingAlgorithm
	{
		/// <summary>
		/// Example: 8 octets give 2 floats; 6 octets throw EncodingAlgorithmException.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			if (octetLength % FLOAT_SIZE != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfFloat", new Object[] { FLOAT_SIZE }));
			}
			return octetLength / FLOAT_SIZE;
		}
		
		/// <summary>
		/// Four octets per float, so 3 floats need 12 octets.
		/// </summary>
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength * FLOAT_SIZE;
		}
		
		public override Object decodeFromBytes(byte[] b, int start, int length)
		{
			// The length check runs before any byte is read.
			float[] fdata = new float[getPrimitiveLengthFromOctetLength(length)];
			decodeFromBytesToFloatArray(fdata, 0, b, start, length);
			
			return fdata;
		}
		
		public override Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToFloatArray(s);
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is float[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotFloatArray"));
			}
			float[] fdata = (float[]) data;
			encodeToOutputStreamFromFloatArray(fdata, s);
		}
		
		/// <summary>
		/// The text is copied into a string and split into words; the listener parses each word
		/// with XmlConvert.ToSingle, so a word that is not a number throws FormatException.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = new System.String(ch, start, length);
			System.Collections.ArrayList floatList = new System.Collections.ArrayList();
			
			matchWhiteSpaceDelimitedWords(s, new FloatWordListener(s, start, floatList, this));
			
			return generateArrayFromList(floatList);
		}
		
		/// <summary>
		/// Receives word boundaries as positions within cb and appends each parsed float to the
		/// shared list.
		/// </summary>
		private class FloatWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			public FloatWordListener(System.String cb, int start, System.Collections.ArrayList floatList, FloatEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, floatList, enclosingInstance);
			}
			private void  InitBlock(System.String cb, int start, System.Collections.ArrayList floatList, FloatEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.floatList = floatList;
				this.enclosingInstance = enclosingInstance;
			}
			private System.String cb;
			private int start;
			private System.Collections.ArrayList floatList;
			private FloatEncodingAlgorithm enclosingInstance;
			public FloatEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
			}
			
			/// <summary>
			/// Example: for "1.5 INF" the words [0,3) and [4,7) add 1.5f and positive infinity.
			/// </summary>
			public virtual void  word(int start, int end)
			{
				System.String s = cb.Substring(start, (end) - (start));
				floatList.Add(System.Xml.XmlConvert.ToSingle(s));
			}
		}
		
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is float[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotFloatArray"));
			}
			float[] fdata = (float[]) data;
			convertToCharactersFromFloatArray(fdata, s);
		}
		
		public void  decodeFromBytesToFloatArray(float[] fdata, int fstart, byte[] b, int start, int length)
		{
			// Only whole groups of four octets are decoded; fdata must have room from fstart.
			// Example: bytes 3F C0 00 00 give 1.5f and 7F 80 00 00 give positive infinity.
			int fLength = length / FLOAT_SIZE;
			for (int i = 0; i < fLength; i++)
			{
				int bits = ((b[start++] & 0xFF) << 24 |
				            (b[start++] & 0xFF) << 16 |
				            (b[start++] & 0xFF) << 8 |
				            (b[start++] & 0xFF));
				fdata[fstart++] = System.BitConverter.Int32BitsToSingle(bits);
			}
		}
		
		public float[] decodeFromInputStreamToFloatArray(System.IO.Stream s)
		{
			System.Collections.ArrayList floatList = new System.Collections.ArrayList();
			byte[] b = new byte[FLOAT_SIZE];
			
			int n;
			// Loops until ReadInput returns -1 at the start of a value.
			while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != - 1)
			{
				// Tops up a short read; the end of the stream in the middle of a value throws
				// EndOfStreamException, so the stream length must be a multiple of four.
				while (n != FLOAT_SIZE)
				{
					int m = SupportClass.ReadInput(s, b, n, FLOAT_SIZE - n);
					if (m == - 1)
					{
						throw new System.IO.EndOfStreamException();
					}
					n += m;
				}
				
				int bits = ((b[0] & 0xFF) << 24 |
				            (b[1] & 0xFF) << 16 |
				            (b[2] & 0xFF) << 8 |
				            (b[3] & 0xFF));
				
				floatList.Add(System.BitConverter.Int32BitsToSingle(bits));
			}
			return generateArrayFromList(floatList);
		}
		
		public void  encodeToOutputStreamFromFloatArray(float[] fdata, System.IO.Stream s)
		{
			for (int i = 0; i < fdata.Length; i++)
			{
				int bits = System.BitConverter.SingleToInt32Bits(fdata[i]);
				s.WriteByte((byte) ((bits >>> 24) & 0xFF));
				s.WriteByte((byte) ((bits >>> 16) & 0xFF));
				s.WriteByte((byte) ((bits >>> 8) & 0xFF));
				s.WriteByte((byte) (bits & 0xFF));
			}
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a float[] fails the cast with InvalidCastException.
			encodeToBytesFromFloatArray((float[]) array, astart, alength, b, start);
		}
		
		/// <summary>
		/// Writes alength floats from astart; b needs 4*alength free bytes from start. Example:
		/// 1.5f becomes 3F C0 00 00.
		/// </summary>
		public void  encodeToBytesFromFloatArray(float[] fdata, int astart, int alength, byte[] b, int start)
		{
			int end = astart + alength;
			for (int i = astart; i < end; i++)
			{
				int bits = System.BitConverter.SingleToInt32Bits(fdata[i]);
				b[start++] = (byte) ((bits >>> 24) & 0xFF);
				b[start++] = (byte) ((bits >>> 16) & 0xFF);
				b[start++] = (byte) ((bits >>> 8) & 0xFF);
				b[start++] = (byte) (bits & 0xFF);
			}
		}
		
		public void  convertToCharactersFromFloatArray(float[] fdata, System.Text.StringBuilder s)
		{
			// fMax marks the last value so no trailing space is written; an empty array gives fMax
			// -1 and appends nothing.
			int fMax = fdata.Length - 1;
			
			for (int i = 0; i <= fMax; i++)
			{
				s.Append(System.Xml.XmlConvert.ToString(fdata[i]));
				if (i != fMax)
				{
					s.Append(' ');
				}
			}
		}
		
		public float[] generateArrayFromList(System.Collections.ArrayList array)
		{
			float[] fdata = new float[array.Count];
			for (int i = 0; i < fdata.Length; i++)
			{
				// Unboxes each item, so list items must be boxed floats or the cast throws.
				fdata[i] = (float) array[i];
			}
			return fdata;
		}
	}
}
