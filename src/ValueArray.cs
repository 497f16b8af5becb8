/*
 * Base for expandable arrays that may sit on top of a read-only array. Subclasses count their own
 * entries in _size and the read-only part in _readOnlyArraySize, and may cap growth with
 * _maximumCapacity, which defaults to Int32.MaxValue.
 */
namespace Sysalin.FastInfoset
{
	
	/// <summary> Characterizes an expandable array</summary>
	internal abstract class ValueArray
	{
		public abstract void  setReadOnlyArray(ValueArray array, bool clear);
		
		/// <summary> Clears the array.</summary>
		public abstract void  Clear();
		
		public static readonly int MAXIMUM_CAPACITY = System.Int32.MaxValue;
		
		/* Default capacity */
		public const int DEFAULT_CAPACITY = 10;
		
		/// <summary> Expandable array size</summary>
		internal int _size = 0;
		
		/// <summary> Read-only array size</summary>
		internal int _readOnlyArraySize = 0;
		
		/// <summary> The maximum capacity for this array</summary>
		internal int _maximumCapacity = MAXIMUM_CAPACITY;
		
		/// <summary> Get the size of the expandable array.</summary>
		public virtual int getSize()
		{
			// Counts only this array's own entries, not those of the read-only array.
			return _size;
		}
		/// <summary> Get the maximum capacity of this array.
		/// 
		/// </summary>
		/// <returns> the maximum array capacity.
		/// </returns>
		public virtual int getMaximumCapacity()
		{
			return _maximumCapacity;
		}
		
		/// <summary> Set the maximum capacity of this array.
		/// 
		/// </summary>
		/// <param name="maximumCapacity">the maximum capacity.
		/// </param>
		public virtual void  setMaximumCapacity(int maximumCapacity)
		{
			// Stored as given, with no check against the current size.
			_maximumCapacity = maximumCapacity;
		}
	}
}
