/*
 * Reads the typed values of the current content, one at a time, in counted runs or all at once,
 * through the encoding algorithm that decodes them.
 */
using Sysalin.FastInfoset;

namespace Sysalin.Xml
{
	internal interface IContentReader<T>
	{
		T Read();
		
		/// <summary> Reads at most count values into array from index; returns how many were read.</summary>
		int ReadArray(T[] array, int index, int count);
		
		T[] ReadArray();
		
		void Reset();
		
		string ReadAsString();
		
		EncodingAlgorithm EncodingAlgorithm { get; }
	}
}
