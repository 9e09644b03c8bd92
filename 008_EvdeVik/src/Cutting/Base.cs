/*
 * Keeps one name that serves as the object's whole identity. Equality, the hash code and the
 * string form all come from it, and the copy constructor copies only that name.
 */
using System;
using EvdeVik.Utilities.Serialization;

namespace Cutting
{
	/// <summary>
	/// Base class for all EventHandler types
	/// </summary>
    public abstract class Base
    {
		private string m_sName;

	   #region Constructors

	   public Base(string sName)
	   {
		  m_sName = sName;
	   }

	   public Base(Base That)		// Copy Constructor
	   {			
		  m_sName = That.m_sName;
	   }
		
		#endregion

		#region Accessors

		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		#endregion

		#region Operator Overloads

		public override string ToString()
		{
			return m_sName.ToString();
		}

		/// <summary>
		/// Any Base counts here, so two different subclasses with the same name compare equal at
		/// this level; non-Base objects and null give false.
		/// </summary>
		public override bool Equals(object obj)
		{
			bool bEqual = false;
			if (obj is Base)
			{
				Base that = obj as Base;
			  bEqual = (this.m_sName.Equals(that.m_sName));
			}
			return bEqual;
		}

		public override int GetHashCode()
		{
			return m_sName.GetHashCode();
		}

		#endregion
	}
}
