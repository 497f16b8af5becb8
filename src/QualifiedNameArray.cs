/*
 * The element and attribute name tables of a parser vocabulary: QualifiedName values by index.
 */
namespace Sysalin.FastInfoset
{
	internal sealed class QualifiedNameArray:ObjectArray<QualifiedName>
	{
		public QualifiedNameArray(int initialCapacity, int maximumCapacity):base(initialCapacity, maximumCapacity)
		{
		}
	}
}
