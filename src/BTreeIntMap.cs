/*
 * Maps keys of type T to sequential integer indexes. It uses a binary tree ordered by each key's
 * GetHashCode value, and each tree node holds a linked chain of entries for keys that share that
 * hash. Keys are compared only through the subclass's eq, so the subclass decides what counts as
 * the same key. A new key receives the current _size as its index and is also appended to _table,
 * so its table position equals its index. When a read-only map is set, obtainIndex consults it
 * first, so its indexes take precedence over this map's own.
 */
namespace Sysalin.FastInfoset
{
	
	/// <summary> Implements a BTree.</summary>
	internal abstract class BTreeIntMap<T> : KeyIntMap
	{
		/// <summary>
		/// Searched before this map's own tree, but only by obtainIndex; Add and Get ignore it.
		/// </summary>
		protected BTreeIntMap<T> _readOnlyMap;
		
		/// <summary>
		/// Entries in insertion order: the entry whose value is n sits at _table[n].
		/// </summary>
		protected Entry[] _table;
		
		/// <summary>
		/// Root of the unbalanced hash tree; null until the first key is added.
		/// </summary>
		protected TreeBranch _root;
		
		/// <summary> Abstract equals method</summary>
		/// <param name="x">the object to be tested for equality.
		/// </param>
		/// <param name="y">the object to compare for equality to x.
		/// </param>
		/// <returns> true if x equals y and false otherwise.
		/// </returns>
		protected abstract bool eq(T x, T y);
		
		public BTreeIntMap(int initialCapacity)
		{
			_root = null;
			_table = new Entry[initialCapacity];
			_size = 0;
		}
		
		public BTreeIntMap():this(DEFAULT_INITIAL_CAPACITY)
		{
		}
		
		/// <summary> Clears the map.</summary>
		public override void  Clear()
		{
			// Only the first _size slots can hold entries, so the loop stops there.
			for (int i = 0; i < _size; i++)
			{
				_table[i] = null;
			}
			_size = 0;
			_root = null;
		}
		
		/// <summary> Set a read only map.
		/// <p>
		/// If the read-only map is not null then after the invocation of the method 
		/// the map will be cleared regardless of the mode.
		/// 
		/// </summary>
		/// <param name="readOnlyMap">the read only map.
		/// </param>
		/// <param name="clear">true if the read only map should be cleared
		/// </param>		
		public override void  setReadOnlyMap(KeyIntMap readOnlyMap, bool clear)
		{
			if (readOnlyMap is BTreeIntMap<T>)
			{
				setReadOnlyMap(readOnlyMap as BTreeIntMap<T>, clear);
			}
		}
		
		/// <summary> Set a read only map.
		/// <p>
		/// If the read-only map is not null then after the invocation of the method 
		/// the map will be cleared regardless of the mode.
		/// 
		/// </summary>
		/// <param name="readOnlyMap">the read only map.
		/// </param>
		/// <param name="clear">true if the read only map should be cleared
		/// </param>		
		public void  setReadOnlyMap(BTreeIntMap<T> readOnlyMap, bool clear)
		{
			_readOnlyMap = readOnlyMap;
			if (_readOnlyMap != null)
			{
				if (clear)
				{
					Clear();
				}
			}
		}
		
		/// <summary> Obtain an index for a given key in the map, if the key does not exist in
		/// the map then a new index is assigned.
		/// </summary>
		/// <param name="key">the key.
		/// </param>
		/// <returns> the index of the key, if the key does not exist then -1.
		/// </returns>		
		public int obtainIndex(T key)
		{
			int hash = key.GetHashCode();

			if (_readOnlyMap != null)
			{
				int index = _readOnlyMap.Get(key, hash);
				if (index != - 1)
				{
					return index;
				}
			}
			
			TreeBranch b = _root;
			TreeBranch bparent = null;
			
			// Walk down by hash, with larger hashes going to _more and smaller ones to _less. The
			// loop stops at the node with this exact hash or falls off the tree, leaving bparent
			// as the last node visited.
			while (b != null && b._hash != hash)
			{
				bparent = b;
				if (hash > b._hash)
					b = b._more;
				else
					b = b._less;
			}
			
			Entry entry = null;
			if (b != null)
			{
				entry = b._entry;
				while (entry != null)
				{
					// Every entry on this node shares the hash, so eq settles whether the key
					// itself matches.
					if (entry._hash == hash && eq(key, entry._key))
					{
						return entry._value;
					}
					entry = entry._next;
				}
				
				// Add a new entry to the existing tree node
				entry = new Entry(key, hash, _size, b._entry);
				// The new entry is pushed onto the front of the node's chain, so the most recently
				// added key is found first.
				b._entry = entry;
			}
			else 
			{
				// Add a new tree node
				entry = new Entry(key, hash, _size, null);
				if (_root != null)
				{
					// The same comparison the walk used picks which empty child of bparent to
					// fill; e.g. with bparent hash 10, a new hash of 7 goes to _less.
					if (hash > bparent._hash)
					{
						bparent._more = b = new TreeBranch(hash, null, null, entry);
					}
					else 
					{
						bparent._less = b = new TreeBranch(hash, null, null, entry);
					}
				}
				else 
				{
					_root = b = new TreeBranch(hash, null, null, entry);
				}
			}
			
			// Grows the table before the write so that _table[_size] is in bounds; the new length
			// is _size plus _threshold.
			if (_size + 1 >= _table.Length)
			{
				System.Array.Resize(ref _table, _size + _threshold);
			}
			_table[_size++] = entry;
			// -1 tells the caller the key was new; its index is the value _size had before the
			// increment.
			return - 1;
		}
		
		/// <summary>
		/// Performs the same insertion as obtainIndex, but skips the read-only map and returns no
		/// index; a key already present is left unchanged.
		/// </summary>
		public void  Add(T key)
		{
			int hash = key.GetHashCode();
			
			TreeBranch b = _root;
			TreeBranch bparent = _root;
			
			while (b != null && b._hash != hash)
			{
				bparent = b;
				if (hash > b._hash)
					b = b._more;
				else
					b = b._less;
			}
			
			Entry entry = null;
			if (b != null)
			{
				entry = b._entry;
				while (entry != null)
				{
					if (entry._hash == hash && eq(key, entry._key))
					{
						return ;
					}
					entry = entry._next;
				}
				
				// Add a new entry to the existing tree node
				entry = new Entry(key, hash, _size, b._entry);
				b._entry = entry;
			}
			else 
			{
				// Add a new tree node
				entry = new Entry(key, hash, _size, null);
				if (_root != null)
				{
					if (hash > bparent._hash)
					{
						bparent._more = b = new TreeBranch(hash, null, null, entry);
					}
					else 
					{
						bparent._less = b = new TreeBranch(hash, null, null, entry);
					}
				}
				else 
				{
					_root = b = new TreeBranch(hash, null, null, entry);
				}
			}
			
			if (_size + 1 >= _table.Length)
			{
				System.Array.Resize(ref _table, _size + _threshold);
			}
			_table[_size++] = entry;
		}
		
		/// <summary>
		/// Looks only in this map's tree, not in the read-only map; -1 means the key is absent.
		/// </summary>
		public int Get(T key)
		{
			int hash = key.GetHashCode();
			return Get(key, hash);
		}

		/// <summary>
		/// Takes a precomputed hash so obtainIndex can probe the read-only map without hashing the
		/// key again.
		/// </summary>
		private int Get(T key, int hash)
		{
			TreeBranch t = _root;
			while (t != null && t._hash != hash)
			{
				if (hash > t._hash)
					t = t._more;
				else
					t = t._less;
			}
			
			Entry entry = null;
			if (t != null)
			{
				entry = t._entry;
				while (entry != null)
				{
					if (entry._hash == hash && eq(key, entry._key))
					{
						return entry._value;
					}
					entry = entry._next;
				}
			}
			
			return - 1;
		}
		
		/// <summary>
		/// Tree node holding every entry whose key has this node's hash value.
		/// </summary>
		protected class TreeBranch
		{
			
			internal int _hash;
			
			/* weight of this subtree, for rebalancing. */
			internal int _weight;
			/* pointer to the next TreeNode that has a value more  */
			internal TreeBranch _more;
			
			/* pointer to the next TreeNode that has a value less  */
			internal TreeBranch _less;
			
			/* pointer to the next Entry with the same hashCode */
			internal Entry _entry;
			
			public TreeBranch(int hash, TreeBranch more, TreeBranch less, Entry entry)
			{
				_weight = 0;
				_hash = hash;
				_more = more;
				_less = less;
				_entry = entry;
			}
		}
		
		/// <summary>
		/// _value is the index assigned to _key; _next links entries with the same hash.
		/// </summary>
		internal class Entry
		{
			internal int _hash;
			internal T _key;
			internal int _value;
			internal Entry _next;
			
			public Entry(T key, int hash, int value, Entry next)
			{
				_key = key;
				_next = next;
				_hash = hash;
				_value = value;
			}
		}
	}
}
