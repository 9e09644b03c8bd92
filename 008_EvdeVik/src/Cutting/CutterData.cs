namespace Cutting
{
    /// <summary>
    /// A cutter's driver model: the native host reads the driver file and fills one of these.
    /// </summary>
    public class CutterData
    {
        private string m_sDisplayName;
        private string m_sCutterName;
        private string m_sCoreNotes;
        private GlobalMap m_Globals;
        private ControlMap m_UserGlobals;
        private CommandMap m_Commands;
        private PauseMap m_Pauses;
        private EventMap m_Events;
        private InterrogationEventMap m_InterrogationEvents;
        private ProcessMap m_Processes;

        /// <summary>
        /// The names and notes start null; each map starts empty.
        /// </summary>
        public CutterData()
        {
            m_Globals = new GlobalMap();
            m_UserGlobals = new ControlMap();
            m_Commands = new CommandMap();
            m_Pauses = new PauseMap();
            m_Events = new EventMap();
            m_InterrogationEvents = new InterrogationEventMap();
            m_Processes = new ProcessMap();
        }

        public string DisplayName
        {
            get { return m_sDisplayName; }
            set { m_sDisplayName = value; }
        }

        public string CutterName
        {
            get { return m_sCutterName; }
            set { m_sCutterName = value; }
        }

        public string CoreNotes
        {
            get { return m_sCoreNotes; }
            set { m_sCoreNotes = value; }
        }

        public GlobalMap Globals
        {
            get { return m_Globals; }
            set { m_Globals = value; }
        }

        public ControlMap UserGlobals
        {
            get { return m_UserGlobals; }
            set { m_UserGlobals = value; }
        }

        public CommandMap Commands
        {
            get { return m_Commands; }
            set { m_Commands = value; }
        }

        public PauseMap Pauses
        {
            get { return m_Pauses; }
            set { m_Pauses = value; }
        }

        public EventMap Events
        {
            get { return m_Events; }
            set { m_Events = value; }
        }

        public InterrogationEventMap InterrogationEvents
        {
            get { return m_InterrogationEvents; }
            set { m_InterrogationEvents = value; }
        }

        public ProcessMap Processes
        {
            get { return m_Processes; }
            set { m_Processes = value; }
        }
    }
}
