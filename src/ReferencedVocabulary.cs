/*
 * A vocabulary that a document names by URI instead of carrying it.
 */
namespace Sysalin.FastInfoset
{
	internal class ReferencedVocabulary
	{
	}
}
