/*
 * Defines integer codes for streaming-parser events, numbered from 0 to 11.
 * Util.getEventTypeString switches on these values, so each code must stay unique for its cases to
 * compile.
 */
namespace Sysalin.FastInfoset
{
    internal class XMLStreamConstants
    {
        public const int START_ELEMENT = 0;
        public const int END_ELEMENT = 1;
        public const int PROCESSING_INSTRUCTION = 2;
        public const int CHARACTERS = 3;
        public const int COMMENT = 4;
        public const int START_DOCUMENT = 5;
        public const int END_DOCUMENT = 6;
        public const int ENTITY_REFERENCE = 7;
        public const int ATTRIBUTE = 8;
        public const int DTD = 9;
        public const int CDATA = 10;
        public const int SPACE = 11;
    }
}
