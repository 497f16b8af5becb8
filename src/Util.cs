/*
 * Provides two static helpers: a test that treats both null and the empty string as empty, and a
 * lookup that turns an event code from XMLStreamConstants into that constant's name.
 */
using System;
namespace Sysalin.FastInfoset
{
    internal class Util
    {
        public static bool isEmptyString(string s)
        {
            // Only a non-null string with at least one character returns false; whitespace such as
            // " " counts as non-empty, so null and "" alone yield true.
            if (s != null && !s.Equals(string.Empty))
            {
                return false;
            }
            return true;
        }
        public static string getEventTypeString(int eventType)
        {
            // Each case matches one constant, so 3 yields "CHARACTERS"; codes without a case,
            // including SPACE (11) and any negative value, fall through to UNKNOWN_EVENT_TYPE.
            switch (eventType)
            {
                case XMLStreamConstants.START_ELEMENT:
                    return "START_ELEMENT";
                case XMLStreamConstants.END_ELEMENT:
                    return "END_ELEMENT";
                case XMLStreamConstants.PROCESSING_INSTRUCTION:
                    return "PROCESSING_INSTRUCTION";
                case XMLStreamConstants.CHARACTERS:
                    return "CHARACTERS";
                case XMLStreamConstants.COMMENT:
                    return "COMMENT";
                case XMLStreamConstants.START_DOCUMENT:
                    return "START_DOCUMENT";
                case XMLStreamConstants.END_DOCUMENT:
                    return "END_DOCUMENT";
                case XMLStreamConstants.ENTITY_REFERENCE:
                    return "ENTITY_REFERENCE";
                case XMLStreamConstants.ATTRIBUTE:
                    return "ATTRIBUTE";
                case XMLStreamConstants.DTD:
                    return "DTD";
                case XMLStreamConstants.CDATA:
                    return "CDATA";
            }
            return "UNKNOWN_EVENT_TYPE";
        }
    }
}
