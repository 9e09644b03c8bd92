/*
 * Defines a tool process with help text, a tool type, a default flag, a map of controls, a map of
 * events and an optional default color. ColorDefinition gives a set of names to one RGB color.
 * ParseToolType maps a case-insensitive tool name to the enum, and ProcessMap keys processes by
 * string and finds the one flagged as default.
 */
using System;
using System.Collections.Generic;

namespace Cutting
{
    /// <summary>
    /// A new instance is black with an empty name list. The components are unsigned, with no upper
    /// bound enforced.
    /// </summary>
    public class ColorDefinition
    {
        public ColorDefinition()
        {
            Names = new List<string>();
            Red = Green = Blue = 0;
        }

        public List<string> Names
        {
            get;
            set;
        }

        public uint Red
        {
            get;
            set;
        }

        public uint Green
        {
            get;
            set;
        }

        public uint Blue
        {
            get;
            set;
        }
    }

    public class Process : Base
    {

        public enum ToolTypes
        {
            TT_NO_TYPE,
            TT_KNIFE,
            TT_PEN,
            TT_POUNCE,
            TT_RACER,
            TT_BRUSH,
            TT_PUNCH,
            TT_LASER,
            TT_DRILL,
            TT_ENGRAVER,
            TT_ROUTER,
            TT_MATTE_CW,
            TT_MATTE_CCW,
            /// <summary>
            /// TT_TOTAL equals 13, the number of members before it, and ParseToolType never returns
            /// it.
            /// </summary>
            TT_TOTAL
        };

        private string m_sHelp;
        private ToolTypes m_eToolType;
        private bool m_bDefault;
        private ControlMap m_Controls;
        private EventMap m_Events;
        /// <summary>
        /// Stays null until assigned, because the default constructor creates no color.
        /// </summary>
        ColorDefinition m_DefaultColor;

        public Process() : base("")
        {
            m_sHelp = "";
            m_eToolType = ToolTypes.TT_NO_TYPE;
            m_bDefault = false;
            m_Controls = new ControlMap();
            m_Events = new EventMap();
            m_DefaultColor = null;
        }
        /// <summary>
        /// Events is a new map holding the same CuttingEvent objects, and Controls is a new
        /// ControlMap built from that's controls. DefaultColor refers to the same ColorDefinition
        /// object, so changing the color through the copy changes the original.
        /// </summary>
        public Process(Process that) : base(that)
        {
            Help = that.Help;
            ToolType = that.ToolType;
            IsDefault = that.IsDefault;
            Controls = new ControlMap(that.Controls);
            Events = new EventMap(that.Events);
            DefaultColor = that.DefaultColor;
        }
        ~Process()
        {
        }

        public string Help
        {
            get { return m_sHelp; }
            set { m_sHelp = value; }
        }

        public ToolTypes ToolType
        {
            get { return m_eToolType; }
            set { m_eToolType = value; }
        }

        public bool IsDefault
        {
            get { return m_bDefault; }
            set { m_bDefault = value; }
        }

        public ControlMap Controls
        {
            get { return m_Controls; }
            set { m_Controls = value; }
        }

        public EventMap Events
        {
            get { return m_Events; }
            set { m_Events = value; }
        }

        public ColorDefinition DefaultColor
        {
            get { return m_DefaultColor; }
            set { m_DefaultColor = value; }
        }

        /// <summary>
        /// The name is lowercased and compared exactly, so "Matte_CW" gives TT_MATTE_CW while
        /// "matte cw" or any unknown name gives TT_NO_TYPE. A null argument throws.
        /// </summary>
        public static ToolTypes ParseToolType(string sToolType)
        {
            string sValue = sToolType.ToLower();

            if (sValue.Equals("brush"))
            {
                return ToolTypes.TT_BRUSH;
            }
            if (sValue.Equals("drill"))
            {
                return ToolTypes.TT_DRILL;
            }
            if (sValue.Equals("engraver"))
            {
                return ToolTypes.TT_ENGRAVER;
            }
            if (sValue.Equals("knife"))
            {
                return ToolTypes.TT_KNIFE;
            }
            if (sValue.Equals("laser"))
            {
                return ToolTypes.TT_LASER;
            }
            if (sValue.Equals("matte_ccw"))
            {
                return ToolTypes.TT_MATTE_CCW;
            }
            if (sValue.Equals("matte_cw"))
            {
                return ToolTypes.TT_MATTE_CW;
            }
            if (sValue.Equals("pen"))
            {
                return ToolTypes.TT_PEN;
            }
            if (sValue.Equals("pounce"))
            {
                return ToolTypes.TT_POUNCE;
            }
            if (sValue.Equals("punch"))
            {
                return ToolTypes.TT_PUNCH;
            }
            if (sValue.Equals("racer"))
            {
                return ToolTypes.TT_RACER;
            }
            if (sValue.Equals("router"))
            {
                return ToolTypes.TT_ROUTER;
            }
            return ToolTypes.TT_NO_TYPE;
        }
    };

    public class ProcessMap : Dictionary<string, Process>
    {
        /// <summary>
        /// Returns the first process flagged IsDefault in dictionary enumeration order, or null
        /// when none is flagged.
        /// </summary>
        public Process DefaultProcess
        {
            get
            {
                foreach (string k in Keys)
                {
                    Process p = this[k];
                    if (p.IsDefault)
                    {
                        return p;
                    }
                }

                return null;
            }
        }
    };
}
