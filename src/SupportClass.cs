/*
 * Small helpers the converted code leans on: a list with an indexed Get, a stream read that reports
 * the end of the stream as -1 and an unsigned right shift.
 */
namespace Sysalin.FastInfoset
{
	internal class SupportClass
	{
		/// <summary> A list of boxed values read back by position.</summary>
		internal class ListCollectionSupport : System.Collections.ArrayList
		{
			public System.Object Get(int index)
			{
				return this[index];
			}
		}
		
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
		
		/// <summary> Shifts right, filling the high bits with zeros.</summary>
		public static int URShift(int number, int bits)
		{
			return (int) (((uint) number) >> bits);
		}
	}
}
