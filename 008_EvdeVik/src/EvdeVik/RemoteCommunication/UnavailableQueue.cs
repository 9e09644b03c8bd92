using EvdeVik.Utilities;
namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Represents a queue that exists in the spool manager local queue list that normally isn't displayed to the user,
    /// as the spooler administrator has decided that it should not be displayed. Displaying this queue represents an 
    /// unavailable so that the user will not try to spoo.
    /// </summary>
    public class UnavailableQueue
    {
        /// <summary>
        /// Gets the user friendly display name of the unavailable queue.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // With no queue the name is empty instead of throwing.
                if (this.Queue == null)
                    return "";
                // The suffix is translated on every read, so it follows the current language.
                return this.Queue.DisplayName+ " - " + Translator.Translate(EvdeVik.Properties.Resources.queue_limit_reached);
            }
        }

        /// <summary>
        /// Gets the queue this instance represents.
        /// </summary>
        public RemoteQueue Queue { get; set; }
    }
}
