/*
 * Holds size constants for float and double values: bytes per value (4 and 8) and the most
 * characters their text form can take.
 */
namespace Sysalin.FastInfoset
{
	internal abstract class IEEE754FloatingPointEncodingAlgorithm:BuiltInEncodingAlgorithm
	{
		protected IEEE754FloatingPointEncodingAlgorithm()
		{
		}
		
		public const int FLOAT_SIZE = 4;
		
		public const int DOUBLE_SIZE = 8;
		
		public const int FLOAT_MAX_CHARACTER_SIZE = 14;
		
		public const int DOUBLE_MAX_CHARACTER_SIZE = 24;
	}
}
