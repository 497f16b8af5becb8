/*
 * Converts arrays of 16-bit integers to and from big-endian bytes, a stream of byte pairs, and
 * decimal text separated by whitespace. Each short takes two bytes, high byte first, so the octet
 * length is always twice the primitive length. The object-typed overrides check or cast their
 * argument to short[] and hand it to the typed methods that do the work.
 */
namespace Sysalin.FastInfoset
{
	
	internal class ShortEncodingAlgorithm : IntegerEncodingAlgorithm
	{
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			// An odd byte count would leave half a value, so it is rejected; e.g. 6 octets give 3
			// shorts.
			if ((octetLength % SHORT_SIZE) != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfShort", new System.Object[]{SHORT_SIZE}));
			}
			return octetLength / SHORT_SIZE;
		}
		
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength * SHORT_SIZE;
		}
		
		public override System.Object decodeFromBytes(byte[] b, int start, int length)
		{
			short[] data = new short[getPrimitiveLengthFromOctetLength(length)];
			decodeFromBytesToShortArray(data, 0, b, start, length);
			return data;
		}
		
		public override System.Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToShortArray(s);
		}
		
		public override void  encodeToOutputStream(System.Object data, System.IO.Stream s)
		{
			// A wrong type is rejected with ArgumentException before any byte is written.
			if (!(data is short[]))
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotShortArray"));
			
			short[] idata = (short[]) data;
			encodeToOutputStreamFromShortArray(idata, s);
		}
		
		public override System.Object convertFromCharacters(char[] ch, int start, int length)
		{
			// Word offsets reported by the listener are relative to this substring, which starts
			// at ch[start].
			System.String text = new System.String(ch, start, length);
			System.Collections.ArrayList shortList = new System.Collections.ArrayList();
			matchWhiteSpaceDelimitedWords(text, new ShortWordListener(text, start, shortList, this));
			return generateArrayFromList(shortList);
		}
		
		public override void  convertToCharacters(System.Object data, System.Text.StringBuilder s)
		{
			if (!(data is short[]))
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotShortArray"));
			
			short[] idata = (short[]) data;
			convertToCharactersFromShortArray(idata, s);
		}
		
		public void  decodeFromBytesToShortArray(short[] sdata, int istart, byte[] b, int start, int length)
		{
			int ilength = length / SHORT_SIZE;
			for (int i = 0; i < ilength; i++)
			{
				// C# evaluates left to right, so the first byte read is the high one: 0x01 0x02
				// gives 258, and 0xFF 0xFE becomes -2 after the cast to short.
				sdata[istart++] = (short) (((b[start++] & 0xFF) << 8) | (b[start++] & 0xFF));
			}
		}
		
		public short[] decodeFromInputStreamToShortArray(System.IO.Stream s)
		{
			System.Collections.ArrayList shortList = new System.Collections.ArrayList();
			
			byte[] b = new byte[SHORT_SIZE];
			while (true)
			{
				// Reads until ReadInput returns -1; a short read leaves a partial pair, which is
				// completed below.
				int n = SupportClass.ReadInput(s, b, 0, b.Length);
				if (n == SHORT_SIZE)
				{
					int value = ((b[0] & 0xFF) << 8) | (b[1] & 0xFF);
					shortList.Add((short) value);
				}
				else if (n != - 1)
				{
					// Keeps reading into the unfilled part of the pair; if the stream ends
					// mid-pair, the odd trailing byte raises EndOfStreamException.
					while (n != SHORT_SIZE)
					{
						int t = SupportClass.ReadInput(s, b, n, SHORT_SIZE - n);
						if (t == - 1)
							throw new System.IO.EndOfStreamException();
						n += t;
					}
					int value = ((b[0] & 0xFF) << 8) | (b[1] & 0xFF);
					shortList.Add((short) value);
				}
				else 
				{
					break;
				}
			}
			return generateArrayFromList(shortList);
		}
		
		public void  encodeToOutputStreamFromShortArray(short[] idata, System.IO.Stream s)
		{
			for (int i = 0; i < idata.Length; i++)
			{
				int v = idata[i];
				// High byte first, matching the decoders, so -2 is written as 0xFF and then 0xFE.
				s.WriteByte((System.Byte) ((v >>> 8) & 0xFF));
				s.WriteByte((System.Byte) (v & 0xFF));
			}
		}
		
		public override void  encodeToBytes(System.Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a short[] fails the cast with InvalidCastException.
			encodeToBytesFromShortArray((short[]) array, astart, alength, b, start);
		}
		
		public void  encodeToBytesFromShortArray(short[] sdata, int istart, int ilength, byte[] b, int start)
		{
			// Writes 2 * ilength bytes starting at b[start], so b must be large enough, e.g. sized
			// with getOctetLengthFromPrimitiveLength.
			int end = istart + ilength;
			for (int i = istart; i < end; i++)
			{
				short value = sdata[i];
				b[start++] = (System.Byte) ((value >>> 8) & 0xFF);
				b[start++] = (System.Byte) (value & 0xFF);
			}
		}
		
		public void  convertToCharactersFromShortArray(short[] sdata, System.Text.StringBuilder s)
		{
			// Values are joined by single spaces with no trailing space, and an empty array
			// appends nothing.
			int end = sdata.Length - 1;
			for (int i = 0; i <= end; i++)
			{
				s.Append(sdata[i]+"");
				if (i != end)
					s.Append(' ');
			}
		}
		
		public short[] generateArrayFromList(System.Collections.ArrayList array)
		{
			short[] sarray = new short[array.Count];
			for (int i = 0; i < sarray.Length; i++)
			{
				// Each list element is unboxed as a short, so only shorts may be added to the
				// list.
				sarray[i] = (short) array[i];
			}
			return sarray;
		}
		
		private class ShortWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			private System.String cb;
			private int start;
			private System.Collections.ArrayList shortList;
			private ShortEncodingAlgorithm enclosingInstance;
			
			private void  InitBlock(System.String cb, int start, System.Collections.ArrayList shortList, ShortEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.shortList = shortList;
				this.enclosingInstance = enclosingInstance;
			}
			public ShortEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			public ShortWordListener(System.String cb, int start, System.Collections.ArrayList shortList, ShortEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, shortList, enclosingInstance);
			}

			/// <summary>
			/// Parses one word with Int16.Parse, which throws on text that is not a number or lies
			/// outside -32768 to 32767.
			/// </summary>
			public virtual void word(int start, int end)
			{
				System.String s = cb.Substring(start, (end)-(start));
				shortList.Add(System.Int16.Parse(s));
			}
		}
	}
}
