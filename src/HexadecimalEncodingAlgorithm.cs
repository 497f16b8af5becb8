/*
 * Passes byte arrays through as octets unchanged and converts them to and from hexadecimal text,
 * two digits a byte, high digit first. Text is written with upper-case digits; reading accepts
 * upper and lower case and skips whitespace anywhere in the text, so "0a 1B" gives 0x0A 0x1B.
 * A digit that is not hexadecimal, or an odd number of digits, throws FormatException.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class HexadecimalEncodingAlgorithm:BuiltInEncodingAlgorithm
	{
		/// <summary>
		/// Each octet is one byte of the data, so the lengths are equal.
		/// </summary>
		public override int getPrimitiveLengthFromOctetLength(int octetLength)
		{
			return octetLength;
		}
		
		public override int getOctetLengthFromPrimitiveLength(int primitiveLength)
		{
			return primitiveLength;
		}
		
		/// <summary>
		/// Returns a copy of the length bytes from b[start].
		/// </summary>
		public override Object decodeFromBytes(byte[] b, int start, int length)
		{
			byte[] data = new byte[length];
			System.Array.Copy(b, start, data, 0, length);
			return data;
		}
		
		/// <summary>
		/// Reads until ReadInput returns -1 and returns every byte read.
		/// </summary>
		public override Object decodeFromInputStream(System.IO.Stream s)
		{
			System.IO.MemoryStream data = new System.IO.MemoryStream();
			byte[] b = new byte[256];
			int n;
			while ((n = SupportClass.ReadInput(s, b, 0, b.Length)) != - 1)
			{
				data.Write(b, 0, n);
			}
			return data.ToArray();
		}
		
		public override void  encodeToOutputStream(Object data, System.IO.Stream s)
		{
			if (!(data is byte[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotByteArray"));
			}
			byte[] bdata = (byte[]) data;
			s.Write(bdata, 0, bdata.Length);
		}
		
		/// <summary>
		/// Whitespace is removed first, then each pair of digits becomes one byte.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = removeWhitespace(ch, start, length).ToString();
			return System.Convert.FromHexString(s);
		}
		
		/// <summary>
		/// Appends two upper-case digits a byte with no separators: 0x0A 0x1B gives "0A1B".
		/// </summary>
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is byte[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotByteArray"));
			}
			s.Append(System.Convert.ToHexString((byte[]) data));
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a byte[] fails the cast with InvalidCastException.
			System.Array.Copy((byte[]) array, astart, b, start, alength);
		}
	}
}
