/*
 * An unparsed entity declared by a document: its name, system and public identifiers and the name
 * of its notation.
 */
namespace Sysalin.FastInfoset
{
	internal class UnparsedEntity
	{
		public readonly System.String name;
		public readonly System.String systemIdentifier;
		public readonly System.String publicIdentifier;
		public readonly System.String notationName;
		
		public UnparsedEntity(System.String name, System.String systemIdentifier, System.String publicIdentifier, System.String notationName)
		{
			this.name = name;
			this.systemIdentifier = systemIdentifier;
			this.publicIdentifier = publicIdentifier;
			this.notationName = notationName;
		}
	}
}
