/*
 * A stream read for the decoder and the algorithms that reports the end of the stream as -1.
 */
namespace Sysalin.FastInfoset
{
	internal class SupportClass
	{
		/// <summary>
		/// Reads up to count bytes into target from start; returns how many were read, or -1 when
		/// the stream has none left.
		/// </summary>
		public static int ReadInput(System.IO.Stream sourceStream, byte[] target, int start, int count)
		{
			if (count == 0)
			{
				return 0;
			}
			int bytesRead = sourceStream.Read(target, start, count);
			return (bytesRead <= 0) ? - 1 : bytesRead;
		}
	}
}
