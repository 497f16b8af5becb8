/*
 * A hash tree map with string keys, where two keys match when their contents are equal.
 */
namespace Sysalin.FastInfoset
{
	
	internal sealed class HStringIntMap : BTreeIntMap<string>
	{
		public HStringIntMap(int initialCapacity):base(initialCapacity)
		{
		}
		
		protected override bool eq(string x, string y)
		{
			return x == y;
		}
	}
}
