/*
 * Names the built-in encoding algorithms by index, from 0 for hexadecimal through 9 for CDATA, as
 * integer constants.
 */
namespace Sysalin.FastInfoset
{
	internal class EncodingAlgorithmIndexes
	{
		public const int HEXADECIMAL = 0;
		
		public const int BASE64 = 1;
		
		public const int SHORT = 2;
		
		public const int INT = 3;
		
		public const int LONG = 4;
		
		public const int BOOLEAN = 5;
		
		public const int FLOAT = 6;
		
		public const int DOUBLE = 7;
		
		public const int UUID = 8;
		
		public const int CDATA = 9;
	}
}
