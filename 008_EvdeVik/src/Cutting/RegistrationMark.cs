/*
 * Defines a registration mark with a default flag and a replacement name, plus a map that returns
 * the first mark flagged Default in enumeration order, or null when none is.
 */
using System.Collections.Generic;

namespace Cutting
{
    public class RegistrationMark : Base
    {
        // Members
        private bool m_bDefault;
        /// <summary>
        /// Rename starts as an empty string rather than null, and Default starts false.
        /// </summary>
        private string m_sRename = "";
        
        public RegistrationMark()
            : base("")
        {
        }
        
        ~RegistrationMark()
        {
        }

        // Properties
        public bool Default
        {
            get { return m_bDefault; }
            set { m_bDefault = value; }
        }

        public string Rename
        {
            get { return m_sRename; }
            set { m_sRename = value; }
        }
    }

    public class RegistrationMarkMap : Dictionary<string, RegistrationMark>
    {
        public RegistrationMark DefaultRegistrationMark
        {
            get
            {
                foreach (string k in Keys)
                {
                    RegistrationMark p = this[k];
                    if (p.Default == true)
                    {
                        return p;
                    }
                }

                return null;
            }
        }
    }
}
