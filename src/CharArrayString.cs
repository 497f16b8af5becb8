/*
 * A CharArray backed by a string: ToString and GetHashCode use the string, and the char window is
 * filled from it only when createArray is true.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal sealed class CharArrayString:CharArray
	{
		internal System.String _s;
		
		public CharArrayString(System.String s):this(s, true)
		{
		}
		
		public CharArrayString(System.String s, bool createArray)
		{
			_s = s;
			if (createArray)
			{
				ch = _s.ToCharArray();
				start = 0;
				length = ch.Length;
			}
		}
		
		public override System.String ToString()
		{
			return _s;
		}

        /// <summary>
        /// Uses string.GetHashCode, not the 31-multiplier formula of CharArray.
        /// </summary>
        public override int GetHashCode()
		{
			return _s.GetHashCode();
		}

        public override bool Equals(System.Object obj)
		{
			if (this == obj)
				return true;
			
			// Two instances compare their strings; any other CharArray is compared char by char
			// through the window.
			if (obj is CharArrayString)
			{
				CharArrayString cs = (CharArrayString) obj;
				return _s.Equals(cs._s);
			}
			if (obj is CharArray)
			{
				CharArray cb = (CharArray) obj;
				
				if (length == cb.length)
				{
					int n = length;
					int i = start;
					int j = cb.start;
					while (n-- != 0)
					{
						if (ch[i++] != cb.ch[j++])
							return false;
					}
					return true;
				}
			}
			return false;
		}
	}
}
