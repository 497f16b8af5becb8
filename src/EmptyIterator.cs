/*
 * Provides one shared enumerator over nothing: MoveNext always returns false and Current is always
 * null.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal class EmptyIterator : System.Collections.IEnumerator
	{
		public static EmptyIterator getInstance()
		{
			return instance;
		}
		
		public virtual bool MoveNext()
		{
			return false;
		}
		
		public virtual Object Current
		{
            get
            {
                return null;
            }
		}
		
		/// <summary>
		/// Both this and Reset throw NotSupportedException; only this one carries the library
		/// message.
		/// </summary>
		public void  remove()
		{
			throw new System.NotSupportedException(CommonResourceBundle.GetString("message_emptyIterator"));
		}

        private EmptyIterator()
        {
        }

        public void Reset()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The only instance, returned by getInstance; the private constructor prevents any other.
        /// </summary>
        public static readonly EmptyIterator instance = new EmptyIterator();
	}
}
