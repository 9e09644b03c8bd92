/*
 * Describes a named pause by its display string, caption, cancel command and a flag for showing a
 * cancel button. Equality compares the name and all four values, while the hash uses only the
 * name, so equal pauses hash alike. PauseMap is a string-keyed dictionary whose copy constructor
 * copies entries but shares the Pause objects.
 */
using System;
using EvdeVik.Utilities.Serialization;
using System.Collections.Generic;

namespace Cutting
{
    /// <summary>
    /// SerializeBaseClass comes from the EvdeVik serialization utilities imported above.
    /// </summary>
    [SerializeBaseClass]
    public class Pause : Base
    {
        protected string m_sDisplayString;
        protected string m_sCaption;
        protected bool m_bShowCancelBtn;
        protected string m_sCancelCommand;

        //Constructors
        public Pause() : base("") { }

        public Pause(Pause That) : base(That)
        {
            this.DisplayString = That.DisplayString;
            this.Caption = That.Caption;
            this.ShowCancelBtn = That.ShowCancelBtn;
            this.CancelCommand = That.CancelCommand;
        }

        public Pause(string sName, string sDisplayString, string sCaption,
                        string sCancelCommand, bool bShowCancelBtn)
            : base(sName)
        {
            this.DisplayString = sDisplayString;
            this.Caption = sCaption;
            this.CancelCommand = sCancelCommand;
            this.ShowCancelBtn = bShowCancelBtn;
        }

        //Destructor
        ~Pause() 
        {
        
        }
        //Accessors
        public string DisplayString
        {
            get { return m_sDisplayString; }
            set { m_sDisplayString = value; }
        }

        public string Caption
        {
            get { return m_sCaption; }
            set { m_sCaption = value; }
        }

        public bool ShowCancelBtn
        {
            get { return m_bShowCancelBtn; }
            set { m_bShowCancelBtn = value; }
        }

        public string CancelCommand
        {
            get { return m_sCancelCommand; }
            set { m_sCancelCommand = value; }
        }

        // Operator Overloads
        public override bool Equals(object obj)
        {
            if (obj is Pause)
            {
                Pause that = obj as Pause;
                // Comparing Name directly gives the same name test as Base.Equals. The other four
                // values must then match as well.
                if (Name.Equals(that.Name) &&
                    DisplayString.Equals(that.DisplayString) &&
                    Caption.Equals(that.Caption) &&
                    ShowCancelBtn.Equals(that.ShowCancelBtn) &&
                    CancelCommand.Equals(that.CancelCommand))
                    return true;
                else
                    return false;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        

        public override string ToString()
        {
            return this.Name.ToString();
        }
    }

    public class PauseMap : Dictionary<string, Pause>
    {
        // Constructors
        public PauseMap() { }

        /// <summary>
        /// Only the dictionary is new. Each key still points at the same Pause instance as in the
        /// source map.
        /// </summary>
        public PauseMap(PauseMap that)		// Copy Constructor
        {
            foreach (KeyValuePair<string, Pause> pair in that)
            {
                Add(pair.Key, pair.Value);
            }
        }

    }
}
