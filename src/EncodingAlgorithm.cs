/*
 * An encoding algorithm: converts a value to and from the octets of an encoded string, a stream of
 * them, and its text form. The built-in algorithms implement it, and an application registers its
 * own by URI.
 */
namespace Sysalin.FastInfoset
{
	internal interface EncodingAlgorithm
	{
		System.Object decodeFromBytes(byte[] b, int start, int length);
		
		System.Object decodeFromInputStream(System.IO.Stream s);
		
		void  encodeToOutputStream(System.Object data, System.IO.Stream s);
		
		System.Object convertFromCharacters(char[] ch, int start, int length);
		
		void  convertToCharacters(System.Object data, System.Text.StringBuilder s);
	}
}
