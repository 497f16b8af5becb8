/*
 * Passes byte arrays through as octets unchanged and converts them to and from base64 text.
 * Reading text skips whitespace anywhere in it. Besides the whole-value conversions it can hand
 * out the bytes in pieces, both from octets and from base64 text, through the index-based
 * overloads that the content readers call; so CanStream is true.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class BASE64EncodingAlgorithm:BuiltInEncodingAlgorithm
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
		/// Copies the bytes from sourceOffset into the byte[] output from outputIndex, at most
		/// outputCount of them, moves sourceOffset past them and returns how many were copied.
		/// sourceEnd is the end position in source: the readers pass the end of the data and loop
		/// while the offset is below it. Example: 5 bytes read with outputCount 3
		/// give 3 bytes and then 2.
		/// </summary>
		public override int decodeFromBytes(byte[] source, ref int sourceOffset, int sourceEnd, Object output, int outputIndex, int outputCount)
		{
			int n = System.Math.Min(outputCount, sourceEnd - sourceOffset);
			System.Array.Copy(source, sourceOffset, (byte[]) output, outputIndex, n);
			sourceOffset += n;
			return n;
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
		/// Whitespace is removed first and the rest is decoded by Convert.FromBase64String, which
		/// throws FormatException for text that is not base64.
		/// </summary>
		public override Object convertFromCharacters(char[] ch, int start, int length)
		{
			System.String s = removeWhitespace(ch, start, length).ToString();
			return System.Convert.FromBase64String(s);
		}
		
		/// <summary>
		/// Decodes whole groups of four base64 characters from ch[start], skipping whitespace,
		/// into the byte[] output from outputIndex for as long as a group's bytes fit in the
		/// outputCount bytes of room; moves start past the groups used and returns how many bytes
		/// were written. end is the end position in ch: the readers pass the end of the text and
		/// loop while start is below it. A group gives 3 bytes, or 2 or 1 when it ends
		/// in "=" or "==", so room for 3 bytes always takes at least one group. Example: "AQID BA=="
		/// read with outputCount 3 gives 1 2 3 and then 4. Text that ends in part of a group, or
		/// a group that is not base64, throws FormatException.
		/// </summary>
		public override int convertFromCharacters(char[] ch, ref int start, int end, Object output, int outputIndex, int outputCount)
		{
			byte[] bdata = (byte[]) output;
			char[] group = new char[4];
			int written = 0;
			int i = start;
			while (i < end)
			{
				// Gathers the next four characters that are not whitespace.
				int g = 0;
				while (i < end && g < 4)
				{
					if (!System.Char.IsWhiteSpace(ch[i]))
					{
						group[g++] = ch[i];
					}
					i++;
				}
				if (g == 0)
				{
					// Only whitespace was left, and it is used up.
					start = i;
					break;
				}
				
				// A short group is left to Convert, which rejects it.
				int groupBytes = 3;
				if (g == 4 && group[3] == '=')
				{
					groupBytes = (group[2] == '=') ? 1 : 2;
				}
				if (g == 4 && groupBytes > outputCount - written)
				{
					break;
				}
				
				byte[] decoded = System.Convert.FromBase64CharArray(group, 0, g);
				System.Array.Copy(decoded, 0, bdata, outputIndex + written, decoded.Length);
				written += decoded.Length;
				start = i;
			}
			return written;
		}
		
		public override void  convertToCharacters(Object data, System.Text.StringBuilder s)
		{
			if (!(data is byte[]))
			{
				throw new System.ArgumentException(CommonResourceBundle.GetString("message_dataNotByteArray"));
			}
			s.Append(System.Convert.ToBase64String((byte[]) data));
		}
		
		public override void  encodeToBytes(Object array, int astart, int alength, byte[] b, int start)
		{
			// An argument that is not a byte[] fails the cast with InvalidCastException.
			System.Array.Copy((byte[]) array, astart, b, start, alength);
		}
		
		public override bool CanStream
		{
			get
			{
				return true;
			}
		}
	}
}
