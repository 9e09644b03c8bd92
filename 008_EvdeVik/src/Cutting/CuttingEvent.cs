/*
 * Represents a named event whose text is unescaped and run through LanguageParser each time it is
 * assigned. The event keeps the raw text, the parsed text (with tokens rewritten as @LookupName@)
 * and the map of token options together. EventMap collects events by key and can be copied into a
 * new map.
 */
using System;
using System.Collections.Generic;

namespace Cutting
{
    public class CuttingEvent : Base
    {
        public enum EventType
        {
            ET_UNKNOWN = 0,
            ET_GENERIC = 1,
        };

        private string m_sString;
        private string m_sParsedString;
        private string m_sDescription;
        private EventType m_eType;
        private LanguageParser.ResultMap m_ParserResults;

        public
        CuttingEvent() : base("")
        {
            m_sString = "";
            m_sParsedString = "";
            m_sDescription = "";
            // New events start as ET_GENERIC, not as the enum's zero value ET_UNKNOWN.
            m_eType = EventType.ET_GENERIC;
            m_ParserResults = new LanguageParser.ResultMap();
        }
        ~CuttingEvent()
        {
        }

        public string String
        {
            get { return m_sString; }
            // Literal backslash-r and backslash-n pairs become real CR and LF characters before
            // parsing. ParsedString and ParserResults are replaced on every assignment. A null
            // value throws at the first Replace.
            set
            {
                m_sString = value;
                m_sString = m_sString.Replace("\\r", "\r");
                m_sString = m_sString.Replace("\\n", "\n");

                string StrToParse, Parsed;
                StrToParse = m_sString;
                Parsed = "";
                // The parser sees the already unescaped text, so a newline written as a
                // backslash-n pair ends up as a real newline in ParsedString.
                LanguageParser.ResultMap Results = LanguageParser.ParseString(StrToParse, out Parsed);

                ParserResults = Results;
                ParsedString = Parsed;
            }
        }


        public string ParsedString
        {
            get { return m_sParsedString; }
            set { m_sParsedString = value; }
        }

        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        public EventType Type
        {
            get { return m_eType; }
            set { m_eType = value; }
        }

        public LanguageParser.ResultMap ParserResults
        {
            get { return m_ParserResults; }
            set { m_ParserResults = value; }
        }
    };

    public class EventMap : Dictionary<string, CuttingEvent>
    {
        public EventMap()
        {
        }
        /// <summary>
        /// Only the dictionary is new: both maps hold the same CuttingEvent objects, so changing an
        /// event through one map changes it in the other.
        /// </summary>
        public EventMap(EventMap that)
        {
            foreach (KeyValuePair<string, CuttingEvent> Entry in that)
            {
                Add(Entry.Key, Entry.Value);
            }
        }
    }
}
