/*
 * A notation declared by a document: its name and its system and public identifiers.
 */
namespace Sysalin.FastInfoset
{
	internal class Notation
	{
		public readonly System.String name;
		public readonly System.String systemIdentifier;
		public readonly System.String publicIdentifier;
		
		public Notation(System.String name, System.String systemIdentifier, System.String publicIdentifier)
		{
			this.name = name;
			this.systemIdentifier = systemIdentifier;
			this.publicIdentifier = publicIdentifier;
		}
	}
}
