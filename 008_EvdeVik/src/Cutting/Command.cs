/*
 * Command pairs the name from Base with two command strings. Two commands are equal only when the
 * name and both strings match, but the hash uses the name alone, so equal commands still hash
 * alike. CommandMap is a plain string-keyed dictionary of commands with nothing added.
 */
using System;
using System.Collections.Generic;
using EvdeVik.Utilities;
using EvdeVik.Utilities.Serialization;

namespace Cutting
{
	public class Command : Base
	{
		#region Members
		string m_sCommandString;
		string m_sModalCommandString;
		#endregion

		#region Constructors
		/// <summary>
		/// Starts with an empty name, and both command strings stay null until they are set.
		/// </summary>
		public Command()			// Default
			: base("") { }

		public Command(Command That)		// Copy Constructor
			: base(That)
		{
			m_sCommandString		= That.m_sCommandString;
			m_sModalCommandString	= That.m_sModalCommandString;
		}
		#endregion

		#region Destructor
		~Command() { }
		#endregion

		#region Accessors
		public string CommandString
		{
			get { return m_sCommandString; }
			set { m_sCommandString = value; }
		}

		public string ModalCommandString
		{
			get { return m_sModalCommandString; }
			set { m_sModalCommandString = value; }
		}
		#endregion

		#region Operator Overloads
		public override string ToString()
		{
			return base.ToString();
		}

		public override bool Equals( object obj )
		{
			bool bEqual = false;
			if (obj is Command)
			{
				Command that = obj as Command;
				// base.Equals checks only the names; the two string comparisons then require both
				// command strings to match as well.
				bEqual = (base.Equals(obj) &&
					this.m_sCommandString.Equals(that.m_sCommandString)
					&& this.m_sModalCommandString.Equals(that.m_sModalCommandString));
			}
			return bEqual;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion
	}

	/// <summary>
	/// Maintains a list of Commands that may invoked at various times
	/// </summary>
	public class CommandMap : Dictionary<string, Command>
	{
		#region Constructors
		public CommandMap() { }
		#endregion
	}
}
