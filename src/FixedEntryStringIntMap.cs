/*
 * Maps strings to indexes like its base class but starts with one key already holding index 0, so
 * indexes assigned later start at 1. Clear keeps that key in place with size 1, or empties the map
 * once the key is removed. When such a map is attached as another map's read-only base, the base's
 * own fixed key is removed first, so lookups through the base no longer find it.
 */
namespace Sysalin.FastInfoset
{
	using System;
	
	internal sealed class FixedEntryStringIntMap : StringIntMap
	{
		private Entry _fixedEntry;

        public FixedEntryStringIntMap(string fixedEntry, int initialCapacity, float loadFactor)
            : base(initialCapacity, loadFactor)
        {
            int hash = hashHash(fixedEntry.GetHashCode());

            int index = KeyIntMap.indexFor(hash, _table.Length);
            // The bucket is empty in a new table, so the fixed entry's _next starts null.
            _table[index] = _fixedEntry = new Entry(fixedEntry, hash, 0, null);

            // The fixed key counts toward size and the growth threshold like any other entry.
            if (_size++ >= _threshold)
            {
                resize(2 * _table.Length);
            }
        }

		public FixedEntryStringIntMap(string fixedEntry, int initialCapacity):this(fixedEntry, initialCapacity, DEFAULT_LOAD_FACTOR)
		{
		}

        public FixedEntryStringIntMap(string fixedEntry)
            : this(fixedEntry, DEFAULT_INITIAL_CAPACITY, DEFAULT_LOAD_FACTOR)
        {
        }
		
		/// <summary>
		/// Restores the fixed entry alone in its bucket and detaches whatever was chained after it.
		/// </summary>
		public override void  Clear()
		{
			for (int i = 0; i < _table.Length; i++)
			{
				_table[i] = null;
			}
			
			if (_fixedEntry != null)
			{
				int index = indexFor(_fixedEntry._hash, _table.Length);
				_table[index] = _fixedEntry;
				_fixedEntry._next = null;
				_size = 1;
			}
			else
			{
				_size = 0;
			}
		}

        public override void setReadOnlyMap(KeyIntMap readOnlyMap, bool clear)
        {
            if (!(readOnlyMap is FixedEntryStringIntMap))
            {
                throw new System.ArgumentException(CommonResourceBundle.GetString("message_illegalClass", new Object[] { readOnlyMap }));
            }
            setReadOnlyMap((FixedEntryStringIntMap)readOnlyMap, clear);
        }

        public void setReadOnlyMap(FixedEntryStringIntMap readOnlyMap, bool clear)
        {
            _readOnlyMap = readOnlyMap;
            if (_readOnlyMap != null)
            {
                // Removes the fixed entry from the base map itself before reading its size, so the
                // cached size leaves it out.
                readOnlyMap.removeFixedEntry();
                _readOnlyMapSize = readOnlyMap.size();
                if (clear)
                {
                    Clear();
                }
            }
            else
            {
                _readOnlyMapSize = 0;
            }
        }
		
		/// <summary>
		/// Unlinks the fixed entry from its chain: as the bucket head it is replaced by its
		/// successor, otherwise the loop walks to its predecessor. The bucket is recomputed from
		/// the current table length because a resize may have moved the entry.
		/// </summary>
		private void  removeFixedEntry()
		{
			if (_fixedEntry != null)
			{
				int index = indexFor(_fixedEntry._hash, _table.Length);
				Entry b = _table[index];
				if (b == _fixedEntry)
				{
					_table[index] = _fixedEntry._next;
				}
				else
				{
					Entry a = b;
					while (a._next != _fixedEntry)
					{
						a = a._next;
					}
					a._next = _fixedEntry._next;
				}
				// Clearing the field makes any later call do nothing.
				_fixedEntry = null;
				_size--;
			}
		}
	}
}
