/*
 * Raised when an encoding algorithm cannot encode or decode its data.
 */
namespace Sysalin.FastInfoset
{
	internal class EncodingAlgorithmException:FastInfosetException
	{
		public EncodingAlgorithmException(System.String message):base(message)
		{
		}
	}
}
