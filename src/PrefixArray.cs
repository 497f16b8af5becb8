/*
 * The prefix table of a parser vocabulary: string values by index.
 */
namespace Sysalin.FastInfoset
{
	internal sealed class PrefixArray:ObjectArray<string>
	{
		public PrefixArray(int initialCapacity, int maximumCapacity):base(initialCapacity, maximumCapacity)
		{
		}
	}
}
