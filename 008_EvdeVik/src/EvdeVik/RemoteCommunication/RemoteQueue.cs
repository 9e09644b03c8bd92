namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Stores information about a remote queue that can be spooled to by this instance of the spooler.
    /// </summary>
    public abstract class RemoteQueue
    {
        /// <summary>
        /// Gets the name of the queue
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the identifier of this queue
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the end point address of this queue for WCF or Hot Folder
        /// </summary>
        public abstract string Address { get; }
    }
}
