/*
 * Byte sizes and the longest decimal text of 16-, 32- and 64-bit integers, for the integer
 * algorithms. The character limits fit the minimum values with their sign: -32768 has 6
 * characters, -2147483648 has 11 and -9223372036854775808 has 20.
 */
namespace Sysalin.FastInfoset
{
	
	internal abstract class IntegerEncodingAlgorithm : BuiltInEncodingAlgorithm
	{
		/// <summary>The length of a short.</summary>
		public const int SHORT_SIZE = 2;
		
		/// <summary>The length of an int.</summary>
		public const int INT_SIZE = 4;
		
		/// <summary>The length of a long.</summary>
		public const int LONG_SIZE = 8;
		
		/// <summary>The maximum decimal characters for a short in a
		/// character representation.
		/// </summary>
		public const int SHORT_MAX_CHARACTER_SIZE = 6;
		
		/// <summary>The maximum decimal characters for an int in a character
		/// representation
		/// </summary>
		public const int INT_MAX_CHARACTER_SIZE = 11;
		
		/// <summary>The maximum decimal characters for a long in a character
		/// representation.
		/// </summary>
		public const int LONG_MAX_CHARACTER_SIZE = 20;
	}
}
