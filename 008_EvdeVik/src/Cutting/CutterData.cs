namespace Cutting
{
    /// <summary>
    /// A cutter's driver model: the native host reads the driver file and fills one of these.
    /// </summary>
    public class CutterData
    {
        public string DisplayName { get; set; }
        public string CutterName { get; set; }
        public string CoreNotes { get; set; }
        public GlobalMap Globals { get; set; } = new GlobalMap();
        public ControlMap UserGlobals { get; set; } = new ControlMap();
        public CommandMap Commands { get; set; } = new CommandMap();
        public PauseMap Pauses { get; set; } = new PauseMap();
        public EventMap Events { get; set; } = new EventMap();
        public InterrogationEventMap InterrogationEvents { get; set; } = new InterrogationEventMap();
        public ProcessMap Processes { get; set; } = new ProcessMap();
    }
}
