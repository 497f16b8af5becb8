/*
 * Base of the maps that give keys sequential integer indexes. It keeps the counts and growth
 * figures the subclasses share: the local size, the size of a read-only base map whose indexes come
 * first, and a power-of-two capacity with its load threshold.
 */
namespace Sysalin.FastInfoset
{
	internal abstract class KeyIntMap
	{
		public const int DEFAULT_INITIAL_CAPACITY = 16;
		
		public const int MAXIMUM_CAPACITY = 1 << 30;
		
		public const float DEFAULT_LOAD_FACTOR = 0.75f;
		
		internal int _readOnlyMapSize;
		
		/// <summary> The number of keys held by this map, not counting the read-only map.</summary>
		internal int _size;
		
		internal int _capacity;
		
		/// <summary> The size at which the table grows: capacity times load factor.</summary>
		internal int _threshold;
		
		internal float _loadFactor;
		
		/// <summary> Base entry: the key's hash and the index given to the key.</summary>
		internal class BaseEntry
		{
			internal int _hash;
			internal int _value;
			
			public BaseEntry(int hash, int value)
			{
				_hash = hash;
				_value = value;
			}
		}
		
		/// <summary>
		/// The capacity is the smallest power of two at or above initialCapacity, so that
		/// indexFor can mask; e.g. 10 gives 16 and a threshold of 12.
		/// </summary>
		public KeyIntMap(int initialCapacity, float loadFactor)
		{
			_capacity = 1;
			while (_capacity < initialCapacity)
			{
				_capacity <<= 1;
			}
			_loadFactor = loadFactor;
			_threshold = (int) (_capacity * _loadFactor);
		}
		
		public KeyIntMap():this(DEFAULT_INITIAL_CAPACITY, DEFAULT_LOAD_FACTOR)
		{
		}
		
		/// <summary> The number of keys, those of the read-only map included.</summary>
		public int size()
		{
			return _size + _readOnlyMapSize;
		}
		
		public abstract void  Clear();
		
		public abstract void  setReadOnlyMap(KeyIntMap readOnlyMap, bool clear);
		
		/// <summary> Spreads the bits of a hash code so that keys whose hashes differ only in
		/// their high bits fall into different buckets of a power-of-two table.
		/// </summary>
		public static int hashHash(int h)
		{
			h += ~ (h << 9);
			h ^= h >>> 14;
			h += (h << 4);
			h ^= h >>> 10;
			return h;
		}
		
		/// <summary> The bucket of a hash in a table whose length is a power of two.</summary>
		public static int indexFor(int h, int length)
		{
			return h & (length - 1);
		}
	}
}
