/*
 * Converts between text of whitespace-separated UUIDs and a long array holding each UUID as two
 * longs, the most-significant half first. On input, the inherited word matcher hands each word to
 * a nested listener. The listener calls fromUUIDString, reads the halves it left in _msb and _lsb,
 * and appends them to a list that becomes the result. On output, the array is read in pairs and
 * each pair is formatted by toUUIDString. Because parsing passes results through instance fields,
 * one instance must not parse on several threads at once.
 */
using System;
using System.Text;


namespace Sysalin.FastInfoset
{
	#region UUIDEncodingAlgorithm Class
	/// <summary>
	/// An encoding algorithm for converting a list of UUIDs represented as a sequence of 
	/// most-significant bits (msb) and a sequence of least-significant bits (lsb) 
	/// to a sequence of octets 
	/// and vice versa.
	/// </summary>
	internal class UUIDEncodingAlgorithm : LongEncodingAlgorithm
	{
		private long _msb;
		private long _lsb;


		/// <summary> Get the length in number of primitives (long) of the
		/// encoding from the value of the octet length.
		/// <param name="octetLength">
		/// The length in number of octets of the encoded value.</param>
		/// <returns> The length in number of primitives of the encoding.</returns>
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			// A UUID takes 16 octets but the result counts longs of 8 octets each: 32 octets give
			// 4 longs, while 24 octets throw.
			if (octetLength % 16 != 0)
			{
				throw new EncodingAlgorithmException(CommonResourceBundle.GetString("message_lengthNotMultipleOfUUID", new object[]{16}));
			}
			return octetLength / LONG_SIZE;
		}


		/// <summary> Convert the UUID as characters to a list of msb and lsb 
		/// longs.
		/// <param name="ch">
		/// The character buffer containing the string of characters.</param>
		/// <param name="start"> 
		/// The index of the first character in ch to convert.</param>
		/// <param name="length">
		/// The length of the characters in ch.</param>
		/// <returns> The list of longs.</returns>
		/// </summary>		
		public override System.Object convertFromCharacters(char[] ch, int start, int length)
		{
			// The listener's word offsets are applied to this copy, not to ch.
			var s = new string(ch, start, length);
			var list = new System.Collections.ArrayList();

			matchWhiteSpaceDelimitedWords(s, new UUIDWordListener(s, start, list, this));

			return generateArrayFromList(list);
		}

		
		/// <summary> Convert the UUID represented as an array of
		/// msb and lsb longs to a sequence of characters.
		/// <param name="data">
		/// The data to be converted.</param>
		/// <param name="s"> 
		/// The StringBuilder for appending the converted characters.</param>
		/// </summary>
		public override void convertToCharacters(System.Object data, System.Text.StringBuilder s)
		{
			if (!(data is long[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotLongArray"));
			}
			
			var da = (long[]) data;

			// Reads elements in pairs, so the length must be even; an empty array appends nothing.
			int end = da.Length-1;
			for (int i = 0;i <= end; i = i + 2)
			{
				s.Append(toUUIDString(da[i],da[i+1]));
				if (i + 1 != end)
					s.Append(' ');
			}
		}

		internal void  fromUUIDString(System.String name)
		{			
			var names = name.Split(new char[] {'-'});
			
			if (names.Length != 5)
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_invalidUUID", new object[] {name}));
			}
			
			for (int i = 0; i < 5; i++)
			{
				// Convert.ToInt64 with base 16 accepts a leading 0x, so the prefix leaves each
				// value unchanged; a group with non-hex characters throws.
				names[i] = "0x" + names[i];
			}
			
			// For example, "00000001-0002-0003-0004-000000000005" gives msb 0x0000000100020003 and
			// lsb 0x0004000000000005.
			_msb = System.Convert.ToInt64(names[0], 16);
			_msb <<= 16;
			_msb |= System.Convert.ToInt64(names[1], 16);
			_msb <<= 16;
			_msb |= System.Convert.ToInt64(names[2], 16);
			
			_lsb = System.Convert.ToInt64(names[3], 16);
			_lsb <<= 48;
			_lsb |= System.Convert.ToInt64(names[4], 16);
		}
		
		internal System.String toUUIDString(long msb, long lsb)
		{
			// Inverse of fromUUIDString: digits masks each group and zero-pads it to 8, 4, 4, 4
			// and 12 hex digits.
			return (digits((msb >> 32), 8) + "-" + digits((msb >> 16), 4) + "-" + digits(msb, 4) + "-" + digits((lsb >> 48), 4) + "-" + digits(lsb, 12));
		}

		internal System.String digits(long val, int digits)
		{
			// Setting the bit just above the wanted width forces leading zeros, and Substring(1)
			// drops that marker digit. For example, value 0xA with 4 digits gives 0x1000A, printed
			// "1000a" and returned as "000a". The mask also removes the sign bits left by the
			// arithmetic shifts in toUUIDString.
			var hi = 1L << (digits * 4);
			return System.Convert.ToString(hi | (val & (hi - 1)), 16).Substring(1);
		}


		private class UUIDWordListener : BuiltInEncodingAlgorithm.WordListener
		{
			private string cb;
			private int start;
			private System.Collections.ArrayList longList;
			private UUIDEncodingAlgorithm enclosingInstance;

			public UUIDWordListener(string cb, int start, System.Collections.ArrayList longList, UUIDEncodingAlgorithm enclosingInstance)
			{
				InitBlock(cb, start, longList, enclosingInstance);
			}

			private void InitBlock(string cb, int start, System.Collections.ArrayList longList, UUIDEncodingAlgorithm enclosingInstance)
			{
				this.cb = cb;
				this.start = start;
				this.longList = longList;
				this.enclosingInstance = enclosingInstance;
			}

			public UUIDEncodingAlgorithm EnclosingInstance
			{
				get
				{
					return enclosingInstance;
				}
			}

			public virtual void  word(int start, int end)
			{
				// end is exclusive; each word adds msb and then lsb, so every successful word
				// grows the list by exactly two.
				var s = cb.Substring(start, end - start);
				EnclosingInstance.fromUUIDString(s);
				longList.Add(EnclosingInstance._msb);
				longList.Add(EnclosingInstance._lsb);
			}
		}
	}
	#endregion
}
