/*
 * The restricted alphabet and other string tables of a parser vocabulary: CharArray values by index.
 */
namespace Sysalin.FastInfoset
{
	internal sealed class CharArrayArray:ObjectArray<CharArray>
	{
		public CharArrayArray(int initialCapacity, int maximumCapacity):base(initialCapacity, maximumCapacity)
		{
		}
	}
}
