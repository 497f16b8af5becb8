/*
 * Converts arrays of 32-bit integers to and from big-endian bytes, streams and
 * whitespace-separated decimal text. Each integer takes four octets, most significant first, so
 * octet lengths must be multiples of four. Values that are parsed or streamed are first gathered
 * in a list and then copied into an int[] by generateArrayFromList. The Object-typed overrides
 * check or cast their argument to int[] and pass it to the typed helpers.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class IntEncodingAlgorithm:IntegerEncodingAlgorithm
	{
		/// <summary>
		/// Example: 12 octets give 3 ints; 10 octets throw EncodingAlgorithmException.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			if (octetLength % INT_SIZE != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfInt", new Object[] { INT_SIZE }));
			}
			return octetLength / INT_SIZE;
		}
		
		/// <summary>
		/// Four octets per int, so 3 ints need 12 octets.
		/// </summary>
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength * INT_SIZE;
		}

        public override Object decodeFromBytes(byte[] b, int start, int length)
        {
            // The length check runs before any byte is read, so a bad length throws without
            // partial output.
            int[] idata = new int[getPrimitiveLengthFromOctetLength(length)];
            decodeFromBytesToIntArray(idata, 0, b, start, length);

            return idata;
        }

        public override Object decodeFromInputStream(System.IO.Stream s)
		{
			return decodeFromInputStreamToIntArray(s);
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is int[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotIntArray"));
			}
			int[] idata = (int[]) data;
			encodeToOutputStreamFromIntArray(idata, s);
		}

        /// <summary>
        /// The text is copied into a string and split into words; the listener parses each word
        /// with Int32.Parse, so a non-numeric or out-of-range word throws.
        /// </summary>
        public override Object convertFromCharacters(char[] ch, int start, int length)
        {
            System.String s = new System.String(ch, start, length);
            System.Collections.ArrayList integerList = new System.Collections.ArrayList();

            matchWhiteSpaceDelimitedWords(s, new IntWordListener(s, start, integerList, this));

            return generateArrayFromList(integerList);
        }

        /// <summary>
        /// Receives word boundaries as positions within cb and appends each parsed integer to the
        /// shared list.
        /// </summary>
        private class IntWordListener : BuiltInEncodingAlgorithm.WordListener
        {
            public IntWordListener(System.String cb, int start, System.Collections.ArrayList integerList, IntEncodingAlgorithm enclosingInstance)
            {
                InitBlock(cb, start, integerList, enclosingInstance);
            }
            private void InitBlock(System.String cb, int start, System.Collections.ArrayList integerList, IntEncodingAlgorithm enclosingInstance)
            {
                this.cb = cb;
                this.start = start;
                this.integerList = integerList;
                this.enclosingInstance = enclosingInstance;
            }
            private System.String cb;
            private int start;
            private System.Collections.ArrayList integerList;
            private IntEncodingAlgorithm enclosingInstance;
            public IntEncodingAlgorithm EnclosingInstance
            {
                get
                {
                    return enclosingInstance;
                }
            }

            /// <summary>
            /// Example: for "12 -7" the words [0,2) and [3,5) add 12 and -7.
            /// </summary>
            public virtual void word(int start, int end)
            {
                System.String s = cb.Substring(start, (end) - (start));
                integerList.Add(System.Int32.Parse(s));
            }
        }
		
		public override void convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is int[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotIntArray"));
			}
			int[] idata = (int[]) data;
			convertToCharactersFromIntArray(idata, s);
		}

        public void decodeFromBytesToIntArray(int[] idata, int istart, byte[] b, int start, int length)
        {
            // Only whole groups of four octets are decoded; idata must have room from istart.
            // Example: bytes 00 00 01 02 give 258.
            int iLength = length / INT_SIZE;
            for (int i = 0; i < iLength; i++)
            {
                // The first byte of each group lands in the highest eight bits.
                idata[istart++] = ((b[start++] & 0xFF) << 24 |
                              (b[start++] & 0xFF) << 16 |
                              (b[start++] & 0xFF) << 8 |
                              (b[start++] & 0xFF));
            }
        }

        public int[] decodeFromInputStreamToIntArray(System.IO.Stream s)
        {
            System.Collections.ArrayList integerList = new System.Collections.ArrayList();
            byte[] b = new byte[INT_SIZE];

            int n;
            // Loops until ReadInput returns -1 at the start of a value.
            while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != -1)
            {
                // Tops up a short read; the end of the stream in the middle of a value throws
                // EndOfStreamException, so the stream length must be a multiple of four.
                while (n != INT_SIZE)
                {
                    int m = SupportClass.ReadInput(s, b, n, INT_SIZE - n);
                    if (m == -1)
                    {
                        throw new System.IO.EndOfStreamException();
                    }
                    n += m;
                }

                int integer = ((b[0] & 0xFF) << 24 |
                              (b[1] & 0xFF) << 16 |
                              (b[2] & 0xFF) << 8 |
                              (b[3] & 0xFF));

                integerList.Add(integer);
            }
            return generateArrayFromList(integerList);
        }

        public void encodeToOutputStreamFromIntArray(int[] idata, System.IO.Stream s)
        {
            for (int i = 0; i < idata.Length; i++)
            {
                int integer = idata[i];
                // Each byte is masked before the cast, so negative values encode fine: -1 writes
                // four 0xFF bytes.
                s.WriteByte((byte)((integer >>> 24) & 0xFF));
                s.WriteByte((byte)((integer >>> 16) & 0xFF));
                s.WriteByte((byte)((integer >>> 8) & 0xFF));
                s.WriteByte((byte)((integer) & 0xFF));
            }
        }

        public override void encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
        {
            encodeToBytesFromIntArray((int[])array, astart, alength, b, start);
        }

        /// <summary>
        /// Writes ilength ints from istart; b needs 4*ilength free bytes from start. Example: 258
        /// becomes 00 00 01 02.
        /// </summary>
        public void encodeToBytesFromIntArray(int[] idata, int istart, int ilength, byte[] b, int start)
        {
            int i = istart + ilength;
            for (int j = istart; j < i; j++)
            {
                int integer = idata[j];
                b[start++] = (byte)((integer >>> 24) & 0xFF);
                b[start++] = (byte)((integer >>> 16) & 0xFF);
                b[start++] = (byte)((integer >>> 8) & 0xFF);
                b[start++] = (byte)(integer & 0xFF);
            }
        }

        public void convertToCharactersFromIntArray(int[] idata, System.Text.StringBuilder s)
        {
            // iMax marks the last value so no trailing space is written; an empty array gives iMax
            // -1 and appends nothing.
            int iMax = idata.Length - 1;

            for (int i = 0; i <= iMax; i++)
            {
                s.Append(System.Convert.ToString(idata[i]));
                if (i != iMax)
                {
                    s.Append(' ');
                }
            }
        }

        public int[] generateArrayFromList(System.Collections.ArrayList array)
        {
            int[] idata = new int[array.Count];
            for (int i = 0; i < idata.Length; i++)
            {
                // Unboxes each item, so list items must be boxed ints or the cast throws.
                idata[i] = (int)array[i];
            }
            return idata;
        }
	}
}
