/*
 * Exception type for this library's errors; the constructor that takes only an exception reuses
 * its message and keeps it as the inner exception.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class FastInfosetException:System.Exception
	{
		public FastInfosetException(System.String message):base(message)
		{
		}
		
		public FastInfosetException(System.String message, System.Exception e):base(message, e)
		{
		}

        public FastInfosetException(System.Exception e)
            : base(e.Message, e)
        {
        }
	}
}
