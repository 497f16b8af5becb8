/*
 * Detects a repeated integer value using a 256-bucket table whose Entry records come from a linked
 * pool that is reused rather than freed. Each checkForDuplicateAttribute call takes the next pool
 * entry and links it into bucket hash, which must be 0 to 255. It throws FastInfosetException if
 * that bucket already holds the same value for the current iteration. reset rewinds the pool, and
 * Clear also zeroes every entry's iteration stamp.
 */
namespace Sysalin.FastInfoset
{
	#region DuplicateAttributeVerifier Class
	internal sealed class DuplicateAttributeVerifier
	{
		public const int MAP_SIZE = 256;

		public int _currentIteration = 0;
		private Entry[] _map = null;

		public Entry _poolHead;
		public Entry _poolCurrent;
		private Entry _poolTail;

		public DuplicateAttributeVerifier()
		{
			_poolTail = _poolHead = new Entry();
		}

		public void Clear()
		{
			_currentIteration = 0;
			for (Entry e = _poolHead;e != null; e = e.poolNext)
			{
				e.iteration = 0;
			}
			reset();
		}

		public void reset()
		{
			_poolCurrent = _poolHead;
		}

		private void increasePool(int capacity)
		{
			// The first call only allocates the table and starts at the single head entry; when
			// the pool later runs out, 16 entries are appended after the tail.
			if (_map == null)
			{
				_map = new Entry[MAP_SIZE];
				_poolCurrent = _poolHead;
				return;
			}
            var last = _poolTail;
			for (int i = 0;i < capacity; i++)
			{
				var e = new Entry();
				_poolTail.poolNext = e;
				_poolTail = e;
			}

			_poolCurrent = last.poolNext;
		}


		public void checkForDuplicateAttribute(int hash, int value)
		{
			if (_poolCurrent == null || _map == null)
			{
				// No table yet (a reset or Clear may come first), or no more entries: add some...
				increasePool(16);
			}
            var currentEntry = _poolCurrent;
			_poolCurrent = _poolCurrent.poolNext;
			
			var hashEntry = _map[hash];
			// A head stamped with an older iteration counts as empty, so stale chains need no
			// clearing.
			if ((hashEntry == null) ||  (hashEntry.iteration < _currentIteration))
			{
				// Either no prior attribute values or new iteration
				currentEntry.hashNext = null;
				_map[hash] = currentEntry;
				currentEntry.iteration = _currentIteration;
				currentEntry.value = value;
				return;
			}

			// Search for a prior attribute value
			var e = hashEntry;
			do 
			{
				if (e.value == value)
				{
					reset();
					throw new FastInfosetException(CommonResourceBundle.GetString("message_duplicateAttribute"));
				}
				e = e.hashNext;
			} while (e != null);
			
			// Add entry to head of linked list for the bucket
			currentEntry.hashNext = hashEntry;
			_map[hash] = currentEntry;

			currentEntry.iteration = _currentIteration;
			currentEntry.value = value;
		}


		internal class Entry
		{
			internal int iteration;
			internal int value;
			internal Entry hashNext;
			internal Entry poolNext;
		}
	}
	#endregion
}
