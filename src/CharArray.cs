/*
 * A window over a char array (ch, start, length) used as a lightweight string: it can share the
 * caller's characters or own a copy, compares by contents, and caches its hash. The hash uses the
 * same 31-multiplier formula as the static hashCode, so a window and the raw range it covers hash
 * alike.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class CharArray
	{
		public char[] ch;
		
		public int start;
		
		public int length;
		
		/// <summary>
		/// Zero means not yet computed; set resets it whenever the window moves.
		/// </summary>
		internal int _hash = 0;
		
		internal CharArray()
		{
		}
		
		public CharArray(char[] _ch, int _start, int _length, bool copy)
		{
			set(_ch, _start, _length, copy);
		}
		
		public void  set(char[] _ch, int _start, int _length, bool copy)
		{
			// With copy the window owns a fresh array starting at 0; otherwise it aliases the
			// caller's array, whose contents it then reflects.
			if (copy)
			{
				ch = new char[_length];
				start = 0;
				length = _length;
				System.Buffer.BlockCopy(_ch, _start * 2, ch, 0, _length * 2);
			}
			else
			{
				ch = _ch;
				start = _start;
				length = _length;
			}
			_hash = 0;
		}
		
		/// <summary>
		/// Gives the window its own array of exactly its length, so it no longer depends on a
		/// shared buffer such as the one ContiguousCharArrayArray reuses.
		/// </summary>
		public void  cloneArray()
		{
			char[] c = new char[length];
			System.Buffer.BlockCopy(ch, start * 2, c, 0, length * 2);
			ch = c;
			start = 0;
		}
		
		public override System.String ToString()
		{
			return new System.String(ch, start, length);
		}
		
		public override int GetHashCode()
		{
			// Example: "ab" gives 31*97+98 = 3105. A content whose hash works out to 0 is
			// recomputed on every call.
			if (_hash == 0)
			{
				for (int i = start; i < start + length; i++)
				{
					_hash = 31 * _hash + ch[i];
				}
			}
			return _hash;
		}
		
		public static int hashCode(char[] ch, int start, int length)
		{
			int hash = 0;
			
			for (int i = start; i < start + length; i++)
			{
				hash = 31 * hash + ch[i];
			}
			return hash;
		}
		
		/// <summary>
		/// Compares contents of two windows; the same object short-circuits to true.
		/// </summary>
		public bool equalsCharArray(CharArray cha)
		{
			if (this == cha)
				return true;
			if (length == cha.length)
			{
				int n = length;
				int i = start;
				int j = cha.start;
				while (n-- != 0)
				{
					if (ch[i++] != cha.ch[j++])
						return false;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Compares with a raw range without building a second window.
		/// </summary>
		public bool equalsCharArray(char[] ch, int start, int length)
		{
			if (this.length == length)
			{
				int n = this.length;
				int i = this.start;
				int j = start;
				while (n-- != 0)
				{
					if (this.ch[i++] != ch[j++])
						return false;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Any CharArray with the same characters is equal, whatever its start offset or backing
		/// array.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			if (this == obj)
				return true;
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
		
		public char charAt(int index)
		{
			return ch[start + index];
		}
	}
}
