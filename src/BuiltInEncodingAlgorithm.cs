/*
 * Shared base for the built-in encoding algorithms. It declares the conversions between typed
 * arrays, bytes, streams and text that each subclass supplies, and it provides helpers for
 * handling whitespace in text. The index-based overloads of convertFromCharacters and
 * decodeFromBytes are unsupported here, and CanStream reports false.
 */
using System;
namespace Sysalin.FastInfoset
{
	
	internal abstract class BuiltInEncodingAlgorithm : EncodingAlgorithm
	{
		/// <summary>
		/// Matches a single whitespace character; a run of whitespace yields several matches, and
		/// the empty words between them are skipped.
		/// </summary>
		internal static readonly System.Text.RegularExpressions.Regex SPACE_PATTERN = new System.Text.RegularExpressions.Regex(@"\s");
		
		public abstract int getPrimitiveLengthFromOctetLength(int octetLength);
		
		public abstract int getOctetLengthFromPrimitiveLength(int primitiveLength);
		
		public abstract void  encodeToBytes(System.Object array, int astart, int alength, byte[] b, int start);
		
		public abstract System.Object decodeFromBytes(byte[] b, int start, int length);
		
		public abstract System.Object decodeFromInputStream(System.IO.Stream s);
		
		public abstract void  encodeToOutputStream(System.Object data, System.IO.Stream s);
		
		public abstract System.Object convertFromCharacters(char[] ch, int start, int length);
		
		public abstract void  convertToCharacters(System.Object data, System.Text.StringBuilder s);
		
		public virtual void  matchWhiteSpaceDelimitedWords(System.String cb, WordListener wl)
		{
			// Each match ends the current word, which is reported to the listener as [start, end);
			// empty words between adjacent spaces are skipped. E.g. "1  2" gives word(0, 1) and
			// then word(3, 4).
			System.Text.RegularExpressions.Match pos = SPACE_PATTERN.Match(cb);
			int start = 0;
			while (pos.Success)
			{
				int end = pos.Index;
				if (end != start)
				{
					wl.word(start, end);
				}
				start = pos.Index + pos.Length;
                pos = pos.NextMatch();
			}
			
			// Reports a final word that is not followed by whitespace.
			if (start < cb.Length)
				wl.word(start, cb.Length);
		}

		public virtual System.Text.StringBuilder removeWhitespace(char[] ch, int start, int length)
		{
			// Concatenates every run of non-whitespace characters, so " 1 2 " becomes "12"; the
			// separators are dropped rather than used to split.
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			int wordStart = start;
			int i = start;
			for (; i < start + length; i++)
			{
				if (System.Char.IsWhiteSpace(ch[i]))
				{
					if (wordStart < i)
						s.Append(ch, wordStart, i - wordStart);
					wordStart = i + 1;
				}
			}
			if (wordStart < i)
				s.Append(ch, wordStart, i - wordStart);
			return s;
		}
		
		public virtual int convertFromCharacters(char[] ch, ref int start, int end, System.Object output, int outputIndex, int outputCount)
		{
			throw new System.NotSupportedException();
		}
		
		
		/// <summary>
		/// Defaults to false, matching the two overloads that throw NotSupportedException.
		/// </summary>
		public virtual bool CanStream
		{
			get
			{
				return false;
			}
		}
		
		public virtual int decodeFromBytes(byte[] source, ref int sourceOffset, int sourceEnd, System.Object output, int outputIndex, int outputCount)
		{
			throw new System.NotSupportedException();
		}
		
		internal interface WordListener
		{
			void word(int start, int end);
		}
	}
}
