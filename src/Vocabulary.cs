/*
 * Tracks two facts about a vocabulary: whether an initial read-only vocabulary is present, and the
 * URI of a referenced external vocabulary, if any. Both are set only through protected setters, so
 * only subclasses can record them while other code just reads them. The static fields give twelve
 * distinct numbers, 0 through 11, one for each kind of vocabulary table.
 */
using System;
namespace Sysalin.FastInfoset
{
  internal abstract class Vocabulary
  {

    public static int RESTRICTED_ALPHABET = 0;
    public static int ENCODING_ALGORITHM = 1;
    public static int PREFIX = 2;
    public static int NAMESPACE_NAME = 3;
    public static int LOCAL_NAME = 4;
    public static int OTHER_NCNAME = 5;
    public static int OTHER_URI = 6;
    public static int ATTRIBUTE_VALUE = 7;
    public static int OTHER_STRING = 8;
    public static int CHARACTER_CONTENT_CHUNK = 9;
    public static int ELEMENT_NAME = 10;
    public static int ATTRIBUTE_NAME = 11;

    /// <summary> Indicator that there is an initial read only vocabulary</summary>
    protected bool _hasInitialReadOnlyVocabulary = false;
    
    /// <summary> The referenec vocabulary URI</summary>
    protected System.String _referencedVocabularyURI = null;
    
    /// <summary> Return true if an initial read-only vocabulary exists.
    /// 
    /// </summary>
    /// <returns> true if an initial read-only vocabulary exists, otherwise false.
    /// </returns>
    public bool HasInitialVocabulary()
    {
      return _hasInitialReadOnlyVocabulary;
    }
    
    /// <summary> <p>Indicate that read-only maps exist.</p>
    /// 
    /// <p>The method is called by the FastInfoset parser when it detects
    /// the presence of an initial read-only vocabulary.</p>
    /// 
    /// </summary>
    protected void  SetInitialReadOnlyVocabulary(bool hasInitialReadOnlyVocabulary)
    {
      _hasInitialReadOnlyVocabulary = hasInitialReadOnlyVocabulary;
    }
    
    /// <summary> Return true if the referenced application vocabulary exists.
    /// 
    /// </summary>
    /// <returns> true if the referenced application vocabulary exists, otherwise false.
    /// </returns>
    public bool HasExternalVocabulary()
    {
      // Presence is judged only by whether the URI is non-null.
      return !(_referencedVocabularyURI == null);
    }
    
    /// <summary> Return the external vocabulary URI.
    /// 
    /// </summary>
    /// <returns> the external vocabulary URI.
    /// </returns>
    public System.String GetExternalVocabularyURI()
    {
      return _referencedVocabularyURI;
    }
    
    /// <summary> <p>Sets the external vocabulary URI.</p>
    /// 
    /// <p>The method is called by the FastInfoset decoder when it detects
    /// the presence of a referenced vocabulary.</p>
    /// 
    /// </summary>
    /// <param name="referencedVocabularyURI">The reference vocabulary URI.
    /// </param>
    protected void  SetExternalVocabularyURI(System.String referencedVocabularyURI)
    {
      _referencedVocabularyURI = referencedVocabularyURI;
    }
  }
}
