/*
 * Stores the settings of a named interrogation entry: description, command, pre-prompt command,
 * prompt text, terminator and parse string, plus a timeout, a character length and a prompt flag.
 * The setters for Terminator, CommandString and PrePromptCommand turn the two-character escape
 * texts \r and \n into real carriage-return and line-feed characters. Equality requires the name
 * and every field to match, while the hash uses only the name, so equal events hash alike.
 * InterrogationEventMap is a string-keyed dictionary whose copy constructor copies the entries but
 * not the events themselves.
 */
using System;
using System.Collections.Generic;
using EvdeVik.Utilities;

namespace Cutting
{
    public class InterrogationEvent : Base
    {
        // Members
        private string m_sDescription = "";
        private UInt32 m_nTimeout;
        private UInt32 m_nCharacterLength;
        private string m_sTerminator = "";
        private string m_sParseString = "";
        private string m_sCommandString = "";
        private bool m_bPromptUser;
        private string m_sPromptText = "";
        private string m_sPrePromptCommand = "";

        // Constructors
        public InterrogationEvent()			// Default
            : base("")
        { }

        /// <summary>
        /// Copying goes through the setters, so the escape conversion runs again on text that was
        /// already converted.
        /// </summary>
        public InterrogationEvent(InterrogationEvent that)		// Copy Constructor
            : base(that)
        {
            Description = that.Description;
            Timeout = that.Timeout;
            CharacterLength = that.CharacterLength;
            Terminator = that.Terminator;
            ParseString = that.ParseString;
            CommandString = that.CommandString;
            PromptUser = that.PromptUser;
            PromptText = that.PromptText;
            PrePromptCommand = that.PrePromptCommand;
        }

        // Accessors
        public string Description
        {
            get { return m_sDescription; }
            set { m_sDescription = value; }
        }

        public UInt32 Timeout
        {
            get { return m_nTimeout; }
            set { m_nTimeout = value; }
        }

        public UInt32 CharacterLength
        {
            get { return m_nCharacterLength; }
            set { m_nCharacterLength = value; }
        }

        public string Terminator
        {
            get { return m_sTerminator; }
            set
            {
                m_sTerminator = value;
                // For example, the typed text OK\r\n (backslash, r, backslash, n) is stored as
                // "OK" followed by a carriage return and a line feed.
                m_sTerminator = m_sTerminator.Replace("\\r", "\r");
                m_sTerminator = m_sTerminator.Replace("\\n", "\n");
            }
        }

        public string ParseString
        {
            get { return m_sParseString; }
            set { m_sParseString = value; }
        }

        public string CommandString
        {
            get { return m_sCommandString; }
            set
            {
                m_sCommandString = value;
                m_sCommandString = m_sCommandString.Replace("\\r", "\r");
                m_sCommandString = m_sCommandString.Replace("\\n", "\n");
            }
        }

        public bool PromptUser
        {
            get { return m_bPromptUser; }
            set { m_bPromptUser = value; }
        }

        public string PromptText
        {
            get { return m_sPromptText; }
            set { m_sPromptText = value; }
        }

        public string PrePromptCommand
        {
            get { return m_sPrePromptCommand; }
            set
            {
                m_sPrePromptCommand = value;
                m_sPrePromptCommand = m_sPrePromptCommand.Replace("\\r", "\r");
                m_sPrePromptCommand = m_sPrePromptCommand.Replace("\\n", "\n");
            }
        }

        // equals override
        public override bool Equals(object obj)
        {
            // base.Equals alone would accept any Base with the same name. The else branch makes
            // any object that is not an InterrogationEvent compare unequal.
            bool bIsEqual = base.Equals(obj);

            if (obj is InterrogationEvent)
            {
                InterrogationEvent theOtherEvent = obj as InterrogationEvent;
                bIsEqual = bIsEqual && Description.Equals(theOtherEvent.Description)
                    && Timeout.Equals(theOtherEvent.Timeout)
                    && CharacterLength.Equals(theOtherEvent.CharacterLength)
                    && Terminator.Equals(theOtherEvent.Terminator)
                    && ParseString.Equals(theOtherEvent.ParseString)
                    && CommandString.Equals(theOtherEvent.CommandString)
                    && PromptUser.Equals(theOtherEvent.PromptUser)
                    && PromptText.Equals(theOtherEvent.PromptText)
                    && PrePromptCommand.Equals(theOtherEvent.PrePromptCommand);
            }
            else
                bIsEqual = false;

            return bIsEqual;
        }

        // GetHashCode override
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // toString override
        public override string ToString()
        {
            return base.ToString();
        }
    }

    public class InterrogationEventMap : Dictionary<string, InterrogationEvent>
    {
        // Constructors
        public InterrogationEventMap() { }

        /// <summary>
        /// Entries are added one by one from the source map, so both maps refer to the same event
        /// objects. Changing an event through one map shows in the other.
        /// </summary>
        public InterrogationEventMap(InterrogationEventMap that)		// Copy Constructor
        {
            foreach (KeyValuePair<string, InterrogationEvent> pair in that)
            {
                Add(pair.Key, pair.Value);
            }
        }

    }
}
