/*
 * Wraps an IEnumerator for read-only forward iteration, substituting EmptyIterator.getInstance()
 * when no source or null is given; Reset and remove always throw NotSupportedException.
 */
using System;
using System.Collections;


namespace Sysalin.FastInfoset
{
	#region ReadIterator Class
	internal sealed class ReadIterator : IEnumerator
	{
		internal IEnumerator iterator;

		private void InitBlock()
		{
			iterator = EmptyIterator.getInstance();
		}

		public object Current
		{
			// Forwards to the wrapped enumerator, so that enumerator's rules for reading Current
			// apply.
			get { return iterator.Current; }
		}

		public ReadIterator()
		{
			InitBlock();
		}

		public ReadIterator(IEnumerator iterator)
		{
			InitBlock();
			if (iterator != null)
			{
				this.iterator = iterator;
			}
		}

		public bool MoveNext()
		{
			return iterator.MoveNext();
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		public void remove()
		{
			throw new System.NotSupportedException(CommonResourceBundle.GetString("message_readonlyList"));
		}
	}
	#endregion
}
